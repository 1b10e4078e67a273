namespace Velmezo.SD7.App.Maui.Utils.Enums
{
    /// <summary>
    /// Maps icon names to single-character strings that are shown as icons when bound as the text
    /// of a label using a Font Awesome font family. Every value lies in the Unicode Private Use
    /// Area, between U+E000 and U+F8FF, so no standard font maps these characters and any other
    /// font shows no matching icon. Because these are const fields, C# copies each value into the
    /// assemblies that use it, so changing one means rebuilding those assemblies too.
    /// </summary>
    public static class FontAwesomeIcons
    {
        /// <summary>
        /// Each value is one UTF-16 character holding one code point, so it can be placed directly
        /// into XAML text or joined with other text.
        /// </summary>
        public const string Star = "\uf005";
        public const string Trash = "\uf1f8";
        public const string Edit = "\uf044";
        public const string QuestionCircle = "\uf059";
        public const string MapMarker = "\uf3c5";
        public const string CheckSquare = "\uf14a";
        public const string CheckCircle = "\uf058";
        public const string TimesCircle = "\uf057";
        public const string Crosshairs = "\uf05b";
        public const string SquareO = "\uf0c8";
        public const string Wifi = "\uf1eb";
        public const string BalanceScale = "\uf24e";
        public const string ThermometerThreeQuarters = "\uf2c8";
        public const string List = "\uf03a";
        public const string ExclamationTriangle = "\uf071";
        public const string File = "\uf15b";
        public const string LongArrowRight = "\uf30b";
        public const string LongArrowLeft = "\uf30a";
        public const string LongArrowUp = "\uf30c";
        public const string LongArrowDown = "\uf309";
        public const string Exchange = "\uf362";
        public const string Pen = "\uf304";
        public const string Plus = "\uf067";
        public const string Minus = "\uf068";
        public const string Download = "\uf019";
        public const string SortAlphaDown = "\uf15d";
        public const string SortAlphaUp = "\uf15e";
        public const string Filter = "\uf0b0";
        public const string Truck = "\uf0d1";
        public const string Envelope = "\uf0e0";
        public const string Weight = "\uf5cd";
        public const string Tasks = "\uf0ae";
        public const string SlidersH = "\uf1de";
        public const string Sun = "\uF185";
        public const string SatelliteDish = "\uF7C0";
        public const string Wrench = "\uF0AD";
        public const string Toolbox = "\uF552";
        public const string ChartLineDown = "\uF64D";
        public const string ClipboardList = "\uF46D";
        public const string RulerTriangle = "\uF61C";
        public const string Upload = "\uF093";
        public const string Microchip = "\uF2DB";
        public const string ChevronRight = "\uF054";
        public const string Backspace = "\uF55A";
        public const string InfoCircle = "\uF05A";
        public const string BookOpen = "\uF518";
        public const string MobileAlt = "\uF3CD";
        public const string Lock = "\uF023";
        public const string PlayCircle = "\uF144";
        public const string PauseCircle = "\uF28B";
        public const string StopCircle = "\uF28D";
        public const string Tractor = "\uF722";
        public const string Link = "\uf0c1";
        public const string CloudDownload = "\uf381";
        public const string Import = "\uf56f";
        /// <summary>
        /// At U+F8C5 this is the highest value here, still below U+F8FF, the end of the Private Use
        /// Area.
        /// </summary>
        public const string Joystick = "\uf8c5";
        public const string Cog = "\uf013";
        public const string Cogs = "\uf085";
        public const string Tire = "\uf631";
        public const string HospitalUser = "\uf80d";
        public const string Clock = "\uf017";
        public const string Id = "\uf2c2";
        public const string Save = "\uf0c7";
        public const string Gamepad = "\uf11b";
        public const string CaretLeft = "\uf0d9";
        public const string CaretRight = "\uf0da";
        public const string CaretUp = "\uf0d8";
        public const string CaretDown = "\uf0d7";
        public const string ScrewDriverWrench = "\uf7d9";
        public const string House = "\uf015";
        /// <summary>
        /// New icons go here as further const strings; a code point the applied font does not cover
        /// shows no icon.
        /// </summary>
        public const string ClockRotateLeft = "\uf1da";
    }
}
