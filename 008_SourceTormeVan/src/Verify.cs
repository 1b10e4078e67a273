using TormeVan.Common;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Farm
{
    /// <summary>
    /// Checks on values entered for farm records; each range is inclusive and comes from
    /// EConstants.
    /// </summary>
    public static class Verify
    {
        /// <summary>
        /// A name must have some text and fit the controller's name length.
        /// </summary>
        public static bool Name(string name) =>
            !string.IsNullOrWhiteSpace(name) && name.Length <= EConstants.MAX_NAME_STRING_LENGTH;

        public static bool AreaAcreas(double acres) => InRange(acres, EConstants.FIELD_MIN_ACRES, EConstants.FIELD_MAX_ACRES);

        public static bool CropDensity(double density) => InRange(density, EConstants.CROP_MIN_DENSITY, EConstants.CROP_MAX_DENSITY);

        public static bool CropMoisture(double moisture) => InRange(moisture, EConstants.CROP_MIN_MOISTURE, EConstants.CROP_MAX_MOISTURE);

        public static bool CropTemperature(double temperature) => InRange(temperature, EConstants.CROP_MIN_TEMP, EConstants.CROP_MAX_TEMP);

        public static bool Offset(double offset) => InRange(offset, EConstants.MIN_OFFSET, EConstants.MAX_OFFSET);

        public static bool BinVolumeCapacity(double bushels) =>
            InRange(bushels, EConstants.MIN_BIN_VOLUME_CAPACITY_BUSHELS, EConstants.MAX_BIN_VOLUME_CAPACITY_BUSHELS);

        public static bool TruckWeightCapacity(double kg) =>
            InRange(kg, EConstants.MIN_TRUCK_WEIGHT_CAPACITY_KG, EConstants.MAX_TRUCK_WEIGHT_CAPACITY_KG);

        /// <summary>
        /// Zero turns an alarm off.
        /// </summary>
        public static bool TruckWeightAlarm(double kg) =>
            InRange(kg, EConstants.MIN_TRUCK_WEIGHT_ALARM_KG, EConstants.MAX_TRUCK_WEIGHT_CAPACITY_KG);

        public static bool UnloadWeight(double kg) => kg > 0;

        public static bool StartEndDate(DateTime start, DateTime end) => end >= start;

        /// <summary>
        /// A parent must be chosen and be a real record.
        /// </summary>
        public static bool ParentClient(Guid id, Client client) => id != EConstants.InvalidGuid && client != null;

        public static bool ParentFarm(Guid id, FarmObjects.Farm farm) => id != EConstants.InvalidGuid && farm != null;

        private static bool InRange(double value, double min, double max) => value >= min && value <= max;
    }
}
