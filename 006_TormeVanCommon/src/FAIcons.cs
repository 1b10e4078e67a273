namespace TormeVan.Common
{
    public static class FAIcons
    {
        public const string FAStar = "\uf005";

        public const string FATrashO = "\uf1f8";

        public const string FAEdit = "\uf044";
        
        public const string FAQuestionCircleO = "\uf059";

        public const string FAMapMarker = "\uf3c5";

        public const string FACheckSquareO = "\uf14a";

        public const string FACheckCircle = "\uf058";

        public const string FATimesCircle = "\uf057";

        public const string FACrosshairs = "\uf05b";

        public const string FASquareO = "\uf0c8";

        public const string FAWifi = "\uf1eb";

        public const string FABalanceScale = "\uf24e";

        public const string FAThermometerThreeQuarters = "\uf2c8";

        public const string FAList = "\uf03a";

        public const string FAExclamationTriangle = "\uf071";

        public const string FAFile = "\uF15B";

        public const string FALongArrowRight = "\uf30b";

        public const string FALongArrowLeft = "\uf30a";

        public const string FALongArrowUp = "\uf30c";

        public const string FALongArrowDown = "\uf309";

        public const string FAExchange = "\uf362";

        public const string FAPen = "\uf304";

        public const string FACaretDown = "\uf0d7";

        public const string FAPlus = "\uf067";

        public const string FAMinus = "\uf068";

        public const string FADownload = "\uf019";

        public const string FASortAlphaDown = "\uf15d";

        public const string FASortAlphaUp = "\uf15e";

        public const string FAFilter = "\uf0b0";

        public const string FATruck = "\uf0d1";

        public const string FAEnvelope = "\uf0e0";

        public const string FAWeight = "\uf5cd";

        public const string FATasks = "\uF0AE";

        public const string FASlidersH = "\uf1de";

        public const string FASun = "\uF185";

        public const string FASatelliteDish = "\uf7c0";

        public const string FAWrench = "\uf0ad";

        public const string FAToolbox = "\uf552";

        public const string FAChartLineDown = "\uF64D";

        public const string FAClipboardList = "\uf46d";

        public const string FARulerTriangle = "\uf61c";

        public const string FAUpload = "\uF093";

        public const string FAMicrochip = "\uf2db";

        public const string FAChevronRight = "\uf054";

        public const string FABackspace = "\uf55a";

        public const string FAInfoCircle = "\uf05a";

        public const string FABookOpen = "\uf518";

        public const string FAMobileAlt = "\uf3cd";

        public const string FALock = "\uf023";

        public const string FAStopCircle = "\uf28d";

        /// <summary>
        /// FAUTractor at the end holds this same code point, so either name yields the same string.
        /// </summary>
        public const string FATractor = "\uf722";

        public const string FALink = "\uf0c1";

        public const string FACloudDownload = "\uf381";

        public const string FAImport = "\uf56F";

        public const string FACloud = "\uF0c2";

        public const string FAJoystick = "\uf8c5";

        public const string FACogs = "\uf085";

        public const string FATire = "\uf631";

        public const string FAHospitalUser = "\uf80d";

        public const string FAClock = "\uf017";

        public const string FAId = "\uf2c2";

        public const string FAStream = "\uf550";

        public const string FABars = "\uf0c9";

        public const string FAUser = "\uf007";

        public const string FAArchive = "\uF187";

        public const string FAScale = "\uF496";

        public const string FABarChart = "\uF080";

        /// <summary>
        /// From here on the fields are static rather than const: they are evaluated at run time,
        /// any caller can reassign them, and they can't appear in attributes, switch cases or
        /// anywhere else C# requires a constant.
        /// </summary>
        public static string FAEye = "\uf06e";

        public static string FAEyeSlash = "\uf070";

        public static string FAUsbDrive = "\uf8e9";

        public static string FASteeringWheel = "\uf622";

        /// <summary>
        /// Duplicates FATractor's value; this field is read at run time, while every use of
        /// FATractor is compiled in as a literal.
        /// </summary>
        public static string FAUTractor = "\uf722";
    }
}
