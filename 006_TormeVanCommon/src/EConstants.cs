/*
 * Holds shared constants: .NET date and composite format strings, bounds and defaults for farm
 * records, conversion factors, fixed Guids, storage file names and UI sizes. Most are const and
 * compiled into the code that uses them. The conversion factors and Guids are static fields that
 * are read at run time and can be reassigned.
 */
using System;

namespace TormeVan.Common
{
    public static class EConstants
    {
        // Date and Time Formats
        public const string DateFormat = "d MMM yy";
        /// <summary>
        /// A custom DateTime format in which "h" and "tt" give a 12-hour clock with an AM/PM
        /// designator, so 14:05 prints as "2:05 PM" in a culture that uses those designators.
        /// </summary>
        public const string TimeFormat = "h:mm tt";
        /// <summary>
        /// A 24-hour timestamp built only from digits, underscores, dots and hyphens, with no
        /// colons or slashes, so the result can be used as part of a file name.
        /// </summary>
        public const string RestoreDateFormat = "yyyy-MM-dd_HH.mm.ss";
        public const string TimeFormatWithSeconds = "h:mm:ss tt";
        /// <summary>
        /// Composite format strings for string.Format: 1234.6 with this one gives "1,235", and with
        /// the decimal variant "1,234.600". Group and decimal separators follow the current
        /// culture.
        /// </summary>
        public const string CommaSeparatedRoundedFormat = "{0:#,##0}";
        public const string CommaSeparatedRoundedFormatWithDecimals = "{0:#,##0.000}";
        public const string DigitsFormat = "{0:0.0####}";
        public const string WeightFormat = "{0:#,##0}";
        public const string VolumeFormat = "{0:0.0####}";
        public const string AreaFormat = "{0:#,##0.000}";
        /// <summary>
        /// The 7 is an alignment width, so 1234 becomes "  1,234", right-aligned to seven
        /// characters.
        /// </summary>
        public const string PaddedWeightFormat = "{0,7:#,##0}"; // Align that course!
        public const string CoordinateFormat = "{0:0.0####}";
        public const string CalibrationFactorFormat = "{0:0.0####}";
        /// <summary>
        /// Three sections for positive, negative and zero values: 5 gives "+5", -5 gives "-5" and 0
        /// gives "0".
        /// </summary>
        public const string ValueAdjustmentFormat = "{0:+#,##0;-#,##0;0}"; // Align that course!
        public const string ValueAdjustmentWithDecimals = "{0:+#,##0.000;-#,##0.000;0}"; // Align that course!

        // Date and Time Bit Shifts
        public const byte Shift32BitYear = 9;
        /// <summary>
        /// Together with the year shift of 9, these describe a packed date: day | ((month - 1)
        /// &lt;&lt; 5) | (year &lt;&lt; 9). The day sits in bits 0-4, the zero-based month in bits
        /// 5-8 and the year from bit 9 up, the same layout UIntDateTimeConverter uses.
        /// </summary>
        public const byte Shift32BitMonth = 5;

        public const double MIN_ADJUSTED_GATE_POSITION = 1.0;

        // Hard-coded button size //
        public const int PageActionButtonSize = 96;

        // Joystick //
        public const sbyte MIN_JOYSTICK_POSITION = -100;
        public const sbyte MAX_JOYSTICK_POSITION = 100;

        // Control Reset //
        public const uint RESET_KEY = 0;        

        // Farm DB //
        public const ulong DEFAULT_DEPRECATED_GUID = 1;
        public const double FIELD_MIN_ACRES = 1.0;
        public const double FIELD_MAX_ACRES = 10000.0;
        public const double CROP_MIN_DENSITY = 0.1;
        public const double CROP_DEFAULT_DENSITY = 60.0;
        public const double CROP_MAX_DENSITY = 100.0;
        public const double CROP_DEFAULT_MOISTURE_ID = 0.0;
        public const double CROP_MIN_TEMP = -100.0;
        public const double CROP_MAX_TEMP = 100.0;
        public const double CROP_MIN_MOISTURE = 0.0;
        public const double CROP_MAX_MOISTURE = 100.0;
        public const double CROP_DEFAULT_TEMP = 0.0;
        public const double MIN_OFFSET = -50.0;
        public const double MAX_OFFSET = 50.0;
        /// <summary>
        /// Capacity defaults and bounds are stored in kilograms and bushels, and LB_PER_KG and
        /// M3_PER_BUSHEL below can convert them; for example, 50000 kg × 2.20462262185 is about
        /// 110,231 lb.
        /// </summary>
        public const double DEFAULT_TRUCK_WEIGHT_CAPACITY_KG = 50000.0;
        public const double DEFAULT_TRUCK_VOLUME_CAPACITY_BUSHELS = 1500.0;
        public const double DEFAULT_TRUCK_WEIGHT_ALARM_KG = 0.0;
        public const double MIN_TRUCK_WEIGHT_CAPACITY_KG = 1.0;
        public const double MAX_TRUCK_WEIGHT_CAPACITY_KG = 100000.0;
        public const double MIN_TRUCK_VOLUME_CAPACITY_BUSHELS = 1;
        public const double MAX_TRUCK_VOLUME_CAPACITY_BUSHELS = 10000.0;
        public const double MIN_TRUCK_WEIGHT_ALARM_KG = 0.0;
        public const double DEFAULT_COMPARTMENT_WEIGHT_CAPACITY_KG = 25000.0;
        public const double DEFAULT_BIN_WEIGHT_CAPACITY_KG = 5000000.0;
        public const double DEFAULT_BIN_VOLUME_CAPACITY_BUSHELS = 200000.0;
        public const double MIN_BIN_WEIGHT_CAPACITY_KG = 1.0;
        public const double MAX_BIN_WEIGHT_CAPACITY_KG = 10000000.0;
        public const double MIN_BIN_VOLUME_CAPACITY_BUSHELS = 1;
        public const double MAX_BIN_VOLUME_CAPACITY_BUSHELS = 1000000.0;
        public const double MIN_WHEEL_SPEED_PPR = 1.0;
        public const double MAX_WHEEL_SPEED_PPR = 60000.0;
        public const double MIN_PTO_SHAFT_PPR = 1.0;
        public const double MAX_PTO_SHAFT_PPR = 60000.0;
        public const double MIN_WHEEL_RADIUS = 1.0;
        public const double MAX_WHEEL_RADIUS = 1000.0;
        public const double MIN_WHEEL_DIRECTION_EMA_ALPHA = 0.0;
        public const double MAX_WHEEL_DIRECTION_EMA_ALPHA = 1.0;
        public const int MAX_NAME_STRING_LENGTH = 32;
        public const string DEFAULT_DATA_CONTAINER_NAME = "Default Archive";
        public const string DEFAULT_CROP_NAME = "Default Crop";
        public const string DEFAULT_FIELD_NAME = "Default Field";
        public const string DEFAULT_FARM_NAME = "Default Farm";
        public const string DEFAULT_CLIENT_NAME = "Default Client";
        public const string DEFAULT_TRUCK_NAME = "Default Truck";
        public const string DEFAULT_BIN_NAME = "Default Bin";
        public const string OUT_BIN_NAME = "OUT";


        public static double LB_PER_KG = 2.20462262185;
        public static double TONNE_PER_KG = 1.0 / 1000.0;
        public static double ACRES_PER_HECTARE = 2.47105381467;
        public static double M3_PER_BUSHEL = 0.0352390704; // http://en.wikipedia.org/wiki/Imperial_units
        public static double MILES_PER_KM = .621371;

        /// <summary>
        /// PadLeft gives 31 zeros followed by "1", which the Guid constructor reads as
        /// 00000000-0000-0000-0000-000000000001; OutBinGuid below ends in 2 instead.
        /// </summary>
        public static Guid DefaultGuid = new Guid("1".PadLeft(32,'0'));
        
        public static Guid OutBinGuid = new Guid("2".PadLeft(32, '0'));

        // Unfold Augers
        public const double AUGER_UNFOLD_POSITION = 5.0;

        // File Names
        public const string FARMINFO_FILENAME = "farmInfo.bin";
        /// <summary>
        /// Pass an index to string.Format: 7 gives "unloads007.bin" and 123 gives "unloads123.bin".
        /// Indices of four or more digits are printed in full, neither padded nor cut.
        /// </summary>
        public const string UNLOADS_FILE_PATTERN = "unloads{0:000}.bin";
        public const string PENDING_OPERATIONS_FILENAME = "pendingOperations.bin";
        public const string ACTIVE_FARM_FILENAME = "activeFarm.bin";
        public const string TRANSFERS_FILENAME = "transfers.bin";
        public const string LEGACY_UNLOADS_FILENAME = "unloads.bin";
        public const string USE_CRC_FILENAME = "use.crc";
        public const string RESEND_UNLOADS_TXT_FILENAME = "resend_unloads.txt";

        /// <summary>
        /// The same value that IdConverter.GetGuidFromIdAndExtended returns when both of its ids
        /// are zero.
        /// </summary>
        public static Guid InvalidGuid = Guid.Empty;

        public const int PART_NUMBER_SD7_FALCON = 80000002;
        public const int PART_NUMBER_SD7_FALCON_PLUS = 81000002;

        // Others
        public const int MAX_NUMBER_OF_COMPARTMENTS = 4;
    }
}
