/*
 * Exposes the user's unit choices as read-through properties over the saved properties, so each
 * getter shows the stored value and each setter writes straight to storage. Each setter raises
 * PropertyChanged for its property. Those that change the product unit (type, weight, volume,
 * step) also raise it for both current-unit strings and fire ProductUnitChanged with the new long
 * name. Each constructor call replaces the static Current, so readers get the most recently built
 * instance. GetFriendlyString gives display names per enum, and its object overload dispatches on
 * the runtime type.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TormeVan.Common.Converters;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;

namespace TormeVan.Common
{
    /// <summary>
    /// The units the user picked, kept in the saved properties. The last instance made is
    /// Current, which UnitManager and ControllerValueFormatter read.
    /// </summary>
    public class UnitSettings : IUnitSettings
    {
        /// <summary>
        /// Set by the constructor; null until the first instance is made.
        /// </summary>
        public static IUnitSettings Current { get; private set; }

        private readonly IVelmezoSavedProperties _savedProperties;

        public UnitSettings(IVelmezoSavedProperties savedProperties, IWeightConverter weightConverter)
        {
            _savedProperties = savedProperties;
            WeightConverter = weightConverter;
            Current = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<string> ProductUnitChanged;

        public IWeightConverter WeightConverter { get; }

        /// <summary>
        /// Volume shows the volume unit's name; any other unit type shows the weight unit's.
        /// </summary>
        public string CurrentProductUnitString => UnitType == UnitType.Volume ? GetFriendlyString(VolumeUnit) : GetFriendlyString(WeightUnit);
        public string CurrentProductUnitStringShort => UnitType == UnitType.Volume ? VolumeUnit.ToString(true) : WeightUnit.ToString(true);

        public UnitType UnitType => _savedProperties.UnitType;
        public ProductValueResolution WeightStep => _savedProperties.WeightStepValue;
        public WeightUnit WeightUnit => _savedProperties.WeightUnit;
        public VolumeUnit VolumeUnit => _savedProperties.VolumeUnit;
        public AreaUnit AreaUnit => _savedProperties.AreaUnitValue;
        public DensityUnit DensityUnit => _savedProperties.DensityUnit;
        public TemperatureUnit TemperatureUnit => _savedProperties.TemperatureUnit;
        public UnitType TruckUnitTypeOverride => _savedProperties.TruckUnitTypeOverride;
        public UnitType BinUnitTypeOverride => _savedProperties.BinUnitTypeOverride;
        public SpeedUnit SpeedUnit => _savedProperties.SpeedUnit;

        /// <summary>
        /// Steps through the product units: kg, lbs, t, then bu, m3, and back to kg.
        /// </summary>
        public void CycleUnitSettings()
        {
            // Adding 1 moves to the next declared enum value, so the cycle follows the enums'
            // order. For example, Weight with lbs moves to t, Weight with t moves to Volume with
            // bu, and Volume with m3 returns to Weight with kg. The unit of the inactive kind
            // stays stored unchanged.
            if (UnitType == UnitType.Weight && WeightUnit != WeightUnit.t)
                SetActiveProductUnit(WeightUnit + 1);
            else if (UnitType == UnitType.Weight)
                SetActiveProductUnit(VolumeUnit.bu);
            else if (VolumeUnit != VolumeUnit.m3)
                SetActiveProductUnit(VolumeUnit + 1);
            else
                SetActiveProductUnit(WeightUnit.kg);
        }

        /// <summary>
        /// Steps apply to weights shown in kg or lbs only; tonnes and volumes keep their decimals.
        /// </summary>
        public bool ShouldApplyStepResolutionRounding() => UnitType == UnitType.Weight && WeightUnit != WeightUnit.t;

        public double RoundValueToStepResolution(double productValue)
        {
            // The step enum's numeric value is the step size. With step 5, 12.4 / 5 = 2.48 rounds
            // to 2, giving 10. Math.Round rounds halves to even, so 12.5 also gives 10 while 17.5
            // gives 20.
            var step = (int)WeightStep;
            return step * Math.Round(productValue / step);
        }

        public string GetFriendlyString(UnitType unit) => unit.ToString();

        /// <summary>
        /// Anything other than lbs or t, including kg, reads as Kilograms.
        /// </summary>
        public string GetFriendlyString(WeightUnit unit) => unit switch
        {
            WeightUnit.lbs => "Pounds",
            WeightUnit.t => "Tonnes",
            _ => "Kilograms"
        };

        /// <summary>
        /// Any volume unit other than m3 reads as Bushels.
        /// </summary>
        public string GetFriendlyString(VolumeUnit unit) => unit == VolumeUnit.m3 ? "Cubic meters" : "Bushels";

        public string GetFriendlyString(AreaUnit unit) => unit == AreaUnit.ha ? "Hectares" : "Acres";

        /// <summary>
        /// Pounds per bushel is the fallback for any density unit not named here.
        /// </summary>
        public string GetFriendlyString(DensityUnit unit) => unit switch
        {
            DensityUnit.KgPerBushel => "Kilograms per bushel",
            DensityUnit.PoundsPerCubicMeter => "Pounds per cubic meter",
            DensityUnit.KgPerCubicMeter => "Kilograms per cubic meter",
            _ => "Pounds per bushel"
        };

        public string GetFriendlyString(TemperatureUnit unit) => unit == TemperatureUnit.F ? "Fahrenheit" : "Celsius";

        public string GetFriendlyString(ProductFilterStrength alpha) => alpha.ToString(true);

        public string GetFriendlyString(DisplayType displayType) => displayType.ToString();

        /// <summary>
        /// An object of none of these types gives its own ToString, and null gives an empty string.
        /// </summary>
        public string GetFriendlyString(object unit) => unit switch
        {
            UnitType u => GetFriendlyString(u),
            WeightUnit u => GetFriendlyString(u),
            VolumeUnit u => GetFriendlyString(u),
            AreaUnit u => GetFriendlyString(u),
            DensityUnit u => GetFriendlyString(u),
            TemperatureUnit u => GetFriendlyString(u),
            ProductFilterStrength u => GetFriendlyString(u),
            DisplayType u => GetFriendlyString(u),
            SpeedUnit u => u.ToString(true),
            _ => unit?.ToString() ?? string.Empty
        };

        /// <summary>
        /// A weight unit makes the product a weight, a volume unit makes it a volume.
        /// </summary>
        public void SetActiveProductUnit(object productUnit)
        {
            // The unit type and the unit are stored together. Any other object throws before
            // storage is touched or an event is raised.
            if (productUnit is WeightUnit weightUnit)
            {
                _savedProperties.UnitType = UnitType.Weight;
                _savedProperties.WeightUnit = weightUnit;
            }
            else if (productUnit is VolumeUnit volumeUnit)
            {
                _savedProperties.UnitType = UnitType.Volume;
                _savedProperties.VolumeUnit = volumeUnit;
            }
            else
            {
                throw new ArgumentException($"Not a product unit: {productUnit}");
            }

            // UnitType gets a plain PropertyChanged. The unit itself then goes through
            // RaiseProductUnitChanged, which also refreshes both unit strings and fires
            // ProductUnitChanged once.
            RaisePropertyChanged(nameof(UnitType));
            RaiseProductUnitChanged(productUnit is WeightUnit ? nameof(WeightUnit) : nameof(VolumeUnit));
        }

        public void SetActiveWeightUnit(object weightUnit)
        {
            _savedProperties.WeightUnit = (WeightUnit)weightUnit;
            RaiseProductUnitChanged(nameof(WeightUnit));
        }

        public void SetActiveVolumeUnit(object volumeUnit)
        {
            _savedProperties.VolumeUnit = (VolumeUnit)volumeUnit;
            RaiseProductUnitChanged(nameof(VolumeUnit));
        }

        /// <summary>
        /// Changing the type alone reuses whichever weight or volume unit was stored last.
        /// </summary>
        public void SetActiveUnitType(object unitType)
        {
            _savedProperties.UnitType = (UnitType)unitType;
            RaiseProductUnitChanged(nameof(UnitType));
        }

        public void SetActiveWeightStepResolution(object weightStep)
        {
            _savedProperties.WeightStepValue = (ProductValueResolution)weightStep;
            RaiseProductUnitChanged(nameof(WeightStep));
        }

        /// <summary>
        /// These remaining setters raise only their own PropertyChanged, not ProductUnitChanged or
        /// the unit-string notifications.
        /// </summary>
        public void SetActiveAreaUnit(object areaUnit)
        {
            _savedProperties.AreaUnitValue = (AreaUnit)areaUnit;
            RaisePropertyChanged(nameof(AreaUnit));
        }

        public void SetActiveDensityUnit(object densityUnit)
        {
            _savedProperties.DensityUnit = (DensityUnit)densityUnit;
            RaisePropertyChanged(nameof(DensityUnit));
        }

        public void SetActiveSpeedUnit(object speedUnit)
        {
            _savedProperties.SpeedUnit = (SpeedUnit)speedUnit;
            RaisePropertyChanged(nameof(SpeedUnit));
        }

        public void SetActiveTemperatureUnit(object temperaturUnit)
        {
            _savedProperties.TemperatureUnit = (TemperatureUnit)temperaturUnit;
            RaisePropertyChanged(nameof(TemperatureUnit));
        }

        public void SetActiveBinUnitTypeOverride(object unitType)
        {
            _savedProperties.BinUnitTypeOverride = (UnitType)unitType;
            RaisePropertyChanged(nameof(BinUnitTypeOverride));
        }

        public void SetActiveTruckUnitTypeOverride(object unitType)
        {
            _savedProperties.TruckUnitTypeOverride = (UnitType)unitType;
            RaisePropertyChanged(nameof(TruckUnitTypeOverride));
        }

        /// <summary>
        /// Raised in order: the property, the two unit strings, then ProductUnitChanged with the
        /// long name read after the change.
        /// </summary>
        private void RaiseProductUnitChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
            RaisePropertyChanged(nameof(CurrentProductUnitString));
            RaisePropertyChanged(nameof(CurrentProductUnitStringShort));
            ProductUnitChanged?.Invoke(this, CurrentProductUnitString);
        }

        /// <summary>
        /// Every caller in this class passes the name explicitly.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
