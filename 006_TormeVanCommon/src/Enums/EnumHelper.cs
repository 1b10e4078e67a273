/*
 * Gives display text for unit and filter-strength enums when overrideDefault is true, and the
 * plain enum name otherwise.
 */
namespace TormeVan.Common.Enums
{
    public static class EnumHelper
    {
        /// <summary>
        /// Enum already has an instance ToString, so value.ToString() inside this method calls that
        /// one rather than this extension. The fallbacks therefore return the member name instead
        /// of recursing.
        /// </summary>
        public static string ToString(this Enum value, bool overrideDefault)
        {
            if (overrideDefault)
            {
                if (value is TemperatureUnit temperatureUnit)
                {
                    // Every TemperatureUnit other than F, including undefined values, is shown as
                    // °C.
                    return temperatureUnit switch
                    {
                        TemperatureUnit.F => "°F",
                        _ => "°C"
                    };
                }
                else if (value is VolumeUnit volumeUnit)
                {
                    return volumeUnit switch
                    {
                        VolumeUnit.m3 => "m³",
                        _ => value.ToString()
                    };
                }
                else if (value is DensityUnit densityUnit)
                {
                    return densityUnit switch
                    {
                        DensityUnit.PoundsPerBushel => "lb/bu",
                        DensityUnit.KgPerBushel => "kg/bu",
                        DensityUnit.PoundsPerCubicMeter => "lb/m³",
                        DensityUnit.KgPerCubicMeter => "kg/m³",
                        _ => value.ToString()
                    };
                }
                else if (value is ProductFilterStrength productFilterStrength)
                {
                    // An undefined strength gives an empty string rather than a name. The labels
                    // come from localized resources.
                    return productFilterStrength switch
                    {
                        ProductFilterStrength.None => ResourceStrings.None,
                        ProductFilterStrength.Light => ResourceStrings.Light,
                        ProductFilterStrength.Moderate => ResourceStrings.Moderate,
                        ProductFilterStrength.Heavy => ResourceStrings.Heavy,
                        ProductFilterStrength.Leaden => ResourceStrings.Leaden,
                        _ => string.Empty
                    };
                }
                else if (value is SpeedUnit speedUnit)
                {
                    // Unknown speed values fall back to km/h.
                    return speedUnit switch
                    {
                        SpeedUnit.kph => "km/h",
                        SpeedUnit.mph => "mph",
                        _ => "km/h"
                    };
                }

                // Enum types not matched above, such as WeightUnit, get their member name.
                return value.ToString();
            }
            else
                return value.ToString();
        }


    }
}
