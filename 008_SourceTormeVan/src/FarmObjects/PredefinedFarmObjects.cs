/*
 * Builds the default records and the predefined crop list. Each property builds new objects on
 * every read, so nothing is shared between callers. The default client, farm, field, crop, truck
 * and bin all use EConstants.DefaultGuid as their own id. The default farm and field also use it
 * as ParentId, which chains them to the default client and default farm.
 */
using TormeVan.Common;
using TormeVan.Common.DataModels;
using TormeVan.Common.Enums;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// The records every cart starts with. Each call of a Default property makes a new object, so
    /// callers may change what they get.
    /// </summary>
    public static class PredefinedFarmObjects
    {
        public static Client DefaultClient => new() { Id = EConstants.DefaultGuid, Name = EConstants.DEFAULT_CLIENT_NAME };

        /// <summary>
        /// ParentId equal to the default client's id makes this farm that client's child.
        /// </summary>
        public static Farm DefaultFarm => new() { Id = EConstants.DefaultGuid, Name = EConstants.DEFAULT_FARM_NAME, ParentId = EConstants.DefaultGuid };

        /// <summary>
        /// Its ParentId points at the default farm. Its area starts at the minimum allowed acres
        /// rather than 0.
        /// </summary>
        public static Field DefaultField => new()
        {
            Id = EConstants.DefaultGuid,
            DeprecatedId = EConstants.DEFAULT_DEPRECATED_GUID,
            Name = EConstants.DEFAULT_FIELD_NAME,
            ParentId = EConstants.DefaultGuid,
            Area = new AreaData { Acres = EConstants.FIELD_MIN_ACRES },
        };

        public static Crop DefaultCrop => new()
        {
            Id = EConstants.DefaultGuid,
            DeprecatedId = EConstants.DEFAULT_DEPRECATED_GUID,
            Name = EConstants.DEFAULT_CROP_NAME,
            Density = EConstants.CROP_DEFAULT_DENSITY,
            Temperature = EConstants.CROP_DEFAULT_TEMP,
        };

        /// <summary>
        /// TruckloadId is a new Guid on each read, so two reads of DefaultTruck are not identical.
        /// </summary>
        public static Truck DefaultTruck => new()
        {
            Id = EConstants.DefaultGuid,
            DeprecatedId = EConstants.DEFAULT_DEPRECATED_GUID,
            Name = EConstants.DEFAULT_TRUCK_NAME,
            TruckloadId = Guid.NewGuid(),
            WeightCapacityKg = EConstants.DEFAULT_TRUCK_WEIGHT_CAPACITY_KG,
        };

        public static Bin DefaultBin => new()
        {
            Id = EConstants.DefaultGuid,
            DeprecatedId = EConstants.DEFAULT_DEPRECATED_GUID,
            Name = EConstants.DEFAULT_BIN_NAME,
            VolumeCapacityBushels = EConstants.DEFAULT_BIN_VOLUME_CAPACITY_BUSHELS,
        };

        /// <summary>
        /// Only CropId is set; CartGuid and Offset stay 0, so the default is a zero correction for
        /// the default crop.
        /// </summary>
        public static MoistureOffset DefaultOffset => new() { CropId = EConstants.DefaultGuid };

        /// <summary>
        /// Common crops at their standard test weights (pounds per bushel). The ids are fixed, so
        /// a predefined crop is known again on any cart.
        /// </summary>
        public static List<Crop> PredefinedCropList => new()
        {
            Predefined(1, "Corn", 56, MoistureId.Corn),
            Predefined(2, "Soybeans", 60, MoistureId.BeansSoy),
            Predefined(3, "Wheat", 60, MoistureId.Wheat),
            Predefined(4, "Barley", 48, MoistureId.Barley),
            Predefined(5, "Oats", 32, MoistureId.Oats),
            Predefined(6, "Canola", 50, MoistureId.Canola),
            Predefined(7, "Sorghum", 56, MoistureId.Sorghum),
        };

        /// <summary>
        /// The number fills the last 12 digits with zero padding, so number 3 gives
        /// 00000000-0000-0000-0001-000000000003. Each number must be unique and fit in 12 digits.
        /// </summary>
        private static Crop Predefined(int number, string name, double density, MoistureId moistureId) => new()
        {
            Id = new Guid($"00000000-0000-0000-0001-{number:D12}"),
            Name = name,
            Density = density,
            Temperature = EConstants.CROP_DEFAULT_TEMP,
            MoistureId = moistureId,
        };
    }
}
