/*
 * Describes the app-wide unit settings: the active weight, volume, area, density, temperature and
 * speed units, unit-type overrides for trucks and bins, a weight step resolution, and the weight
 * converter that applies them. It extends INotifyPropertyChanged and adds a ProductUnitChanged
 * event that carries a string.
 */
using TormeVan.Common.Enums;
using TormeVan.Common.Converters;
using System.ComponentModel;

namespace TormeVan.Common
{
    public interface IUnitSettings : INotifyPropertyChanged
    {
        public IWeightConverter WeightConverter { get; }
        public string CurrentProductUnitString { get; }
        public string CurrentProductUnitStringShort { get; }

        UnitType UnitType { get; }
        ProductValueResolution WeightStep { get; }
        WeightUnit WeightUnit { get; }
        VolumeUnit VolumeUnit { get; }
        AreaUnit AreaUnit { get; }
        DensityUnit DensityUnit { get; }
        TemperatureUnit TemperatureUnit { get; }
        UnitType TruckUnitTypeOverride { get; }
        UnitType BinUnitTypeOverride { get; }
        public SpeedUnit SpeedUnit { get; }

        public event EventHandler<string> ProductUnitChanged;

        void CycleUnitSettings();
        bool ShouldApplyStepResolutionRounding();
        double RoundValueToStepResolution(double productValue);
        string GetFriendlyString(Enums.UnitType unit);
        string GetFriendlyString(Enums.WeightUnit unit);
        string GetFriendlyString(Enums.VolumeUnit unit);
        string GetFriendlyString(Enums.AreaUnit unit);
        string GetFriendlyString(Enums.DensityUnit unit);
        string GetFriendlyString(Enums.TemperatureUnit unit);
        string GetFriendlyString(Enums.ProductFilterStrength alpha);
        string GetFriendlyString(Enums.DisplayType displayType);
        /// <summary>
        /// A call whose argument is statically typed as object binds to this overload even when it
        /// holds an enum, because C# picks overloads at compile time.
        /// </summary>
        string GetFriendlyString(object unit);

        /// <summary>
        /// The setters take object, so the interface itself checks no type. What a wrong type does
        /// is up to the implementation.
        /// </summary>
        void SetActiveProductUnit(object productUnit);
        void SetActiveWeightUnit(object weightUnit);
        void SetActiveAreaUnit(object areaUnit);
        void SetActiveVolumeUnit(object volumeUnit);
        void SetActiveDensityUnit(object densityUnit);
        void SetActiveSpeedUnit(object speedUnit);
        void SetActiveUnitType(object unitType);
        void SetActiveTemperatureUnit(object temperaturUnit);
        void SetActiveWeightStepResolution(object weightStep);
        void SetActiveBinUnitTypeOverride(object unitType);
        void SetActiveTruckUnitTypeOverride(object unitType);
    }
}
