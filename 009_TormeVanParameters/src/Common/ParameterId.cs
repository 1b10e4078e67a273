/*
 * Numeric ids of controller parameters, each set explicitly, so their order in the file has no
 * effect on their values. Because the numbers are explicit, the compiler accepts a duplicate
 * without complaint. The aliases at the end reuse values on purpose, which means a value such as
 * 1614 can turn into text as either CURRENT_UNLOAD_ID or UnloadDetectUnloadId. Several settings
 * have separate writable and READ_ONLY ids, and those ids are unrelated numbers. Any new member
 * needs an unused number unless it is meant to be another name for an existing id.
 */
namespace TormeVan.Parameters.Common
{
    /// <summary>
    ///     List of the ids of each <see cref="ControllerParameter" />.
    /// </summary>
    public enum ParameterId
    {
        /// <summary>
        /// The write and read ids here are named differently, DISABLE_WRITE versus DISABLED_READ,
        /// and their numbers are unrelated.
        /// </summary>
        AUTO_CONTROL_DISABLE_WRITE = 1046,
        AUTO_CONTROL_DISABLED_READ = 2131,
        CALIBRATION_FACTOR = 1097,
        LOADCELL_POLARITIES = 1076,
        /// <summary>
        /// These three ids use mixed-case names, and the channel id (1150) is lower than the SSID
        /// (1154) and password (1155) ids.
        /// </summary>
        WifiSSID = 1154,
        WifiPassword = 1155,
        WifiChannel = 1150,
        MASTERDATA_INITIALIZATION_STATE = 1053,
        RESTORE_FILES_PUSHED_STATE = 1054,
        AUGER_FOLD_REVERSE_SETTING = 1062,
        AUGER_GATE_REVERSE_SETTING = 1063,
        AUGER_PIVOT_REVERSE_SETTING = 1064,
        AUGER_SPOUT_Z_REVERSE_SETTING = 1066,
        SPOUT_ACTIVE_FOLD_POSITION = 1068,
        AUGER_SPOUTZ_HSTOP_MIN_ANGLE = 1089,
        AUGER_SPOUTZ_HSTOP_MAX_ANGLE = 1090,
        
        /// <summary>
        /// Read-only counterparts of the hardstop angles: MIN 1089 pairs with 2152, and MAX 1090
        /// pairs with 2153.
        /// </summary>
        AUGER_SPOUTZ_HSTOP_MIN_ANGLE_READ_ONLY = 2152,
        AUGER_SPOUTZ_HSTOP_MAX_ANGLE_READ_ONLY = 2153,
        AUGER_GATE_MAX_DUTY_CYCLE_SETTING = 1030,
        AUGER_PIVOT_MAX_DUTY_CYCLE_SETTING = 1031,
        AUGER_MAX_GATE_OPEN_SETTING = 1035,
        AUGER_PIVOT_MIN_STOP_SETTING = 1036,
        AUGER_PIVOT_HOME_SETTING = 1056,
        AUGER_X_MAX_DUTY_CYCLE_SETTING = 1108,
        AUGER_Z_MAX_DUTY_CYCLE_SETTING = 1112,
        AUGER_FOLD_MAX_DUTY_CYCLE_SETTING = 1043,
        AUGER_FOLD_MIN_DUTY_CYCLE_SETTING = 1042,
        AUGER_FOLD_SEAL_DUTY_CYCLE_SETTING = 1110,
        AUGER_UNFOLD_SEAL_DUTY_CYCLE_SETTING = 1111,
        AUGER_SPOUTZ_HOME_DUTY_CYCLE_SETTING = 1091,
        AUGER_PIVOT_AUTO_UP_SETTING = 1055,

        #region Scale Control
        /// <summary>
        /// Apart from the display settings, this region also holds the crop readings, the read-only
        /// auger ids, steer lock and the gate-close settings.
        /// </summary>
        DISPLAY_UNIT = 1114,
        DISPLAY_ROUNDING = 1115,
        DISPLAY_TYPE = 1119,
        EMA_ALPHA_1000THS = 1117,
        ZERO_POINT_VALUE = 1118,
        CROP_MOISTURE = 2175,
        CROP_TEMPERATURE = 2176,

        /// <summary>
        /// Each READ_ONLY id here pairs with a setting declared earlier, for example
        /// AUGER_GATE_MAX_DUTY_CYCLE_SETTING 1030 with 2150.
        /// </summary>
        AUGER_GATE_MAX_DUTY_CYCLE_READ_ONLY = 2150,
        AUGER_PIVOT_MAX_DUTY_CYCLE_READ_ONLY = 2151,
        AUGER_MAX_GATE_OPEN_READ_ONLY = 2167,
        AUGER_PIVOT_MIN_STOP_READ_ONLY = 2168,
        AUGER_PIVOT_HOME_READ_ONLY = 2170,
        AUGER_PIVOT_AUTO_UP_READ_ONLY = 2169,
        AUGER_X_MAX_DUTY_CYCLE_READ_ONLY = 2161,
        AUGER_Z_MAX_DUTY_CYCLE_READ_ONLY = 2163,
        AUGER_FOLD_MAX_DUTY_CYCLE_READ_ONLY = 2164,
        AUGER_FOLD_MIN_DUTY_CYCLE_READ_ONLY = 2165,
        AUGER_SPOUTZ_HOME_DUTY_CYCLE_READ_ONLY = 2166,

        STEERLOCK_MODE = 1059,
        AUTO_LOCK_THRESHOLD = 1116,

        WEIGHT_TARGET_GATE_CLOSE_ENABLED = 1105,
        SPEED_DETERMINED_GATE_CLOSE_ENABLED = 1106,
        MINIMUM_GATE_CLOSE_WHEEL_SPEED = 1107,

        #endregion

        #region Packet Containers

        /// <summary>
        /// The status containers run from 1500 to 1508 with no gaps.
        /// </summary>
        MACHINE_STATUS = 1500,
        MERLIN_WEIGHT = 1501,
        MACHINE_HOURS = 1502,
        MACHINE_SENSOR_READING = 1503,
        JOYSTICK_CONTROL = 1504,
        MODE_KEY = 1505,
        MODE_REFRESH = 1506,
        MODE_MASTER_STATUS = 1507,
        READONLY_JOYSTICK_STATUSES = 1508,

        MACHINE_CONTROL = 1550,
        MERLIN_CONTROL = 1551,
        /// <summary>
        /// Declared among the 1550s control ids, but its value is 2055.
        /// </summary>
        MERLIN_CALIBRATE_ZERO = 2055,
        UNLOAD_WEIGHT_CHANGE_STATUS = 1552,
        UNLOAD_DETECTED_VALUES = 1553,

        /// <summary>
        /// Unload tuning ids in the 1020s and 1070s sit inside the Packet Containers region despite
        /// their values.
        /// </summary>
        MANUAL_UNLOAD_CONTROL = 1028,
        WEIGHT_CHANGE_THRESHOLD = 1021,
        UNLOAD_TIMEOUT = 1022,
        BLOCK_CONFIDENCE = 1029,
        END_UNLOAD_RATE = 1072,

        /// <summary>
        /// The extended forms below use a separate range from 1635 to 1639, declared in the same
        /// field, crop, truck, bin, unload order.
        /// </summary>
        ACTIVE_FARM = 1600,
        SELECTED_FIELD_ID = 1603,
        SELECTED_CROP_ID = 1604,
        SELECTED_TRUCK_ID = 1607,
        SELECTED_BIN_ID = 1611,
        CURRENT_UNLOAD_ID = 1614,

        SELECTED_FIELD_ID_EXTENDED = 1635,
        SELECTED_CROP_ID_EXTENDED = 1636,
        SELECTED_TRUCK_ID_EXTENDED = 1637,
        SELECTED_BIN_ID_EXTENDED = 1638,
        CURRENT_UNLOAD_ID_EXTENDED = 1639,

        /// <summary>
        /// Not in numeric order: the data container id 1625 falls between the truck id 1624 and the
        /// bin id 1626.
        /// </summary>
        SET_ACTIVE_CROP_INFO = 1620,
        SET_ACTIVE_FIELD_INFO = 1622,
        SET_ACTIVE_TRUCK_INFO = 1624,
        SET_ACTIVE_BIN_INFO = 1626,
        SET_ACTIVE_DATA_CONTAINER_INFO = 1625,
        SET_ACTIVE_OFFSET_INFO = 1648,
        SET_ACTIVE_PARENT_TRUCK_INFO = 1649,

        ACTIVE_CROP_DENSITY = 1606,
        ACTIVE_CROP_TEMPERATURE = 1615,
        ACTIVE_CROP_MOISTURE = 1616,
        ACTIVE_TRUCKLOAD_ID = 1619,
        /// <summary>
        /// Each active id from 1619 upward has an _EXTENDED partner declared directly after it.
        /// </summary>
        ACTIVE_TRUCKLOAD_ID_EXTENDED = 1640,
        ACTIVE_PARENT_TRUCKLOAD_ID = 1650,
        ACTIVE_PARENT_TRUCKLOAD_ID_EXTENDED = 1651,
        ACTIVE_PARENT_TRUCK_ID = 1652,
        ACTIVE_PARENT_TRUCK_ID_EXTENDED = 1653,
        ACTIVE_OFFSET = 1647,
        EEPROM_CRC_DATA = 2002,
        MOBILE_APP_STATUS = 2063,
        UNLOAD_WEIGHT = 2096,
        UNLOAD_GPS_LATITUDE = 2097,
        UNLOAD_GPS_LONGITUDE = 2098,
        UNLOAD_START_DATE = 2138,
        UNLOAD_START_TIME = 2139,
        UNLOAD_END_DATE = 2140,
        UNLOAD_END_TIME = 2141,

        /// <summary>
        /// Separate from the writable CALIBRATION_FACTOR (1097).
        /// </summary>
        CALIBRATION_FACTOR_READ_ONLY = 2130,
        UNLOAD_APP_ACK = 2143,

        SMART_FILTER_RESULT = 2099,
        RESET_NAND_COMMAND_ID = 2284,

        CART_NAME = 1701,
        CART_SERIAL_NUMBER = 1702,
        CONTROLLER_FILE_CRC_STATUS = 2181,
        /// <summary>
        /// The only hexadecimal value in the enum; 0xEC77 is 60535 in decimal, which is far above
        /// every other id.
        /// </summary>
        CONTROLLER_DATE_TIME = 0xEC77,

        #endregion

        /// <summary>
        /// The lowest id in the enum.
        /// </summary>
        MERLIN_ADDRESS = 10,

        /// <summary>
        /// LOAD_LOGGING skips 2161, which is already taken by AUGER_X_MAX_DUTY_CYCLE_READ_ONLY.
        /// </summary>
        GENERIC_LOGGING = 2157,
        WEIGHT_LOGGING = 2158,
        DRIVE_LOGGING = 2159,
        AUGER_LOGGING = 2160,
        LOAD_LOGGING = 2162,

        /// <summary>
        /// Not in numeric order: the PTO id 1010 comes between the wheel speed id 1008 and the
        /// wheel radius id 1009.
        /// </summary>
        WHEEL_SPEED_PPR = 1008,
        PTO_SPEED_PPR = 1010,
        WHEEL_RADIUS = 1009,

        WHEEL_DIRECTION_EMA_ALPHA = 1103,

        /// <summary>
        /// These three unload weights have ids separate from UNLOAD_WEIGHT (2096).
        /// </summary>
        LAST_UNLOAD_WEIGHT = 2111,
        UNLOAD_START_WEIGHT = 2112,
        UNLOAD_END_WEIGHT = 2113,
        GPS_HAS_LOCK = 2129,
        GPS_LATITUDE = 2127,
        GPS_LONGITUDE = 2128,

        ACTIVE_FIELD_NAME = 1601,
        ACTIVE_CROP_NAME = 1602,

        /// <summary>
        /// The names a logged unload entry (uef file) gives the values it records: the ids of the
        /// values the controller holds at the unload.
        /// </summary>
        UnloadDetectUnloadId = CURRENT_UNLOAD_ID,
        /// <summary>
        /// Each name ending in 17th maps to the matching _EXTENDED id, and the name without the
        /// suffix maps to the base id.
        /// </summary>
        UnloadDetectUnloadId17th = CURRENT_UNLOAD_ID_EXTENDED,
        UnloadDetectFieldId = SELECTED_FIELD_ID,
        UnloadDetectFieldId17th = SELECTED_FIELD_ID_EXTENDED,
        UnloadDetectTruckId = SELECTED_TRUCK_ID,
        UnloadDetectTruckId17th = SELECTED_TRUCK_ID_EXTENDED,
        UnloadDetectBinId = SELECTED_BIN_ID,
        UnloadDetectBinId17th = SELECTED_BIN_ID_EXTENDED,
        UnloadDetectCropId = SELECTED_CROP_ID,
        UnloadDetectCropId17th = SELECTED_CROP_ID_EXTENDED,
        UnloadDetectTruckloadId = ACTIVE_TRUCKLOAD_ID,
        UnloadDetectTruckloadId17th = ACTIVE_TRUCKLOAD_ID_EXTENDED,
        UnloadDetectParentTruckloadId = ACTIVE_PARENT_TRUCKLOAD_ID,
        UnloadDetectParentTruckloadId17th = ACTIVE_PARENT_TRUCKLOAD_ID_EXTENDED,
        UnloadDetectParentTruckId = ACTIVE_PARENT_TRUCK_ID,
        UnloadDetectParentTruckId17th = ACTIVE_PARENT_TRUCK_ID_EXTENDED,
        /// <summary>
        /// Two different ids: Unload1000ths maps to UNLOAD_WEIGHT, while Unload maps to
        /// LAST_UNLOAD_WEIGHT.
        /// </summary>
        UnloadDetectUnload1000ths = UNLOAD_WEIGHT,
        UnloadDetectUnload = LAST_UNLOAD_WEIGHT,
        UnloadDetectStartLoad = UNLOAD_START_WEIGHT,
        UnloadDetectEndLoad = UNLOAD_END_WEIGHT,
        UnloadDetectCropDensity1000ths = ACTIVE_CROP_DENSITY,
        UnloadDetectCropTemperature10ths = ACTIVE_CROP_TEMPERATURE,
        UnloadDetectCropMoisture10ths = ACTIVE_CROP_MOISTURE,
        UnloadDetectOffset10000ths = ACTIVE_OFFSET,
        UnloadDetectLatitude = UNLOAD_GPS_LATITUDE,
        UnloadDetectLongitude = UNLOAD_GPS_LONGITUDE,
        UnloadDetectUnloadStartDate = UNLOAD_START_DATE,
        UnloadDetectUnloadStartTime = UNLOAD_START_TIME,
        UnloadDetectUnloadEndDate = UNLOAD_END_DATE,
        UnloadDetectUnloadEndTime = UNLOAD_END_TIME,
        /// <summary>
        /// Maps to the read-only calibration id (2130), not the writable CALIBRATION_FACTOR.
        /// </summary>
        UnloadDetectScaleSlopeCalib1000ths = CALIBRATION_FACTOR_READ_ONLY,
        UnloadDetectGpsFixFlag = GPS_HAS_LOCK,
        UnloadDetectGpsLatitude = GPS_LATITUDE,
        UnloadDetectGpsLongitude = GPS_LONGITUDE,
        UnloadDetectFieldName = ACTIVE_FIELD_NAME,
        UnloadDetectCropName = ACTIVE_CROP_NAME,
    }
}
