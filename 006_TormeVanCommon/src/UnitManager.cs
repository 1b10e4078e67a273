/*
 * Converts values held in fixed base units (kilograms, pounds per bushel, degrees Celsius, acres,
 * km/h) to and from the units chosen in UnitSettings.Current. Every selected-unit method reads the
 * current settings on each call, so a settings change takes effect on the next conversion. Volume
 * conversions go through bushels, so they need a grain density in pounds per bushel. Each pair of
 * "to selected" and "selected to base" methods must use matching factors to round-trip.
 */
using System;
using TormeVan.Common.Enums;

namespace TormeVan.Common;

public static class UnitManager
{
    public static double ConvertToSelectedWeight(double kgValue)
    {
        double result = 0.0;

        // A weight unit not matched here leaves the result at 0 rather than passing the kilogram
        // value through.
        switch (UnitSettings.Current.WeightUnit)
        {
            case WeightUnit.kg:
                result = kgValue;
                break;
            case WeightUnit.lbs:
                result = kgValue * EConstants.LB_PER_KG;
                break;
            case WeightUnit.t:
                result = kgValue * EConstants.TONNE_PER_KG;
                break;
        }

        return result;
    }

    internal static double ConvertKgToBushels(double kgValue, double poundsPerBushel)
    {
        double pounds = kgValue * EConstants.LB_PER_KG;
        // A density of zero or below returns 0 instead of dividing by it. For example, a weight
        // equal to 120 lb at 60 lb/bu gives 2 bu.
        return poundsPerBushel <= 0 ? 0 : pounds / poundsPerBushel;
    }

    internal static double ConvertKgToM3(double kgValue, double poundsPerBushel)
    {
        return ConvertBuToM3(ConvertKgToBushels(kgValue, poundsPerBushel));
    }

    public static double ConvertBuToM3(double bu)
    {
        return bu * EConstants.M3_PER_BUSHEL;
    }

    public static double ConvertM3ToBu(double value)
    {
        return value / EConstants.M3_PER_BUSHEL;
    }

    /// <summary>
    /// bushelDensity is in pounds per bushel. An unmatched volume unit yields 0.
    /// </summary>
    public static double ConvertToSelectedVolume(double kgValue, double bushelDensity)
    {
        double result = 0;
        switch (UnitSettings.Current.VolumeUnit)
        {
            case VolumeUnit.bu:
                result = ConvertKgToBushels(kgValue, bushelDensity);
                break;
            case VolumeUnit.m3:
                result = ConvertKgToM3(kgValue, bushelDensity);
                break;
        }

        return result;
    }

    public static double ConvertFromSelectedVolumeToBushels(double value)
    {
        double result = 0;
        switch (UnitSettings.Current.VolumeUnit)
        {
            case VolumeUnit.bu:
                result = value;
                break;
            case VolumeUnit.m3:
                result = ConvertM3ToBu(value);
                break;
        }

        return result;
    }

    /// <summary>
    /// Inverse of ConvertSelectedDensityUnitToPoundsPerBushel. Dividing by LB_PER_KG turns pounds
    /// into kilograms, and multiplying by 1/M3_PER_BUSHEL turns "per bushel" into "per cubic
    /// metre". Unmatched units pass the value through unchanged.
    /// </summary>
    public static double ConvertToSelectedDensity(double lbsPerBushelValue)
    {
        double result;

        switch (UnitSettings.Current.DensityUnit)
        {
            case DensityUnit.PoundsPerBushel:
                result = lbsPerBushelValue;
                break;
            case DensityUnit.KgPerBushel:
                result = lbsPerBushelValue / EConstants.LB_PER_KG;
                break;
            case DensityUnit.PoundsPerCubicMeter:
                result = lbsPerBushelValue * (1 / EConstants.M3_PER_BUSHEL);
                break;
            case DensityUnit.KgPerCubicMeter:
                result = lbsPerBushelValue / EConstants.LB_PER_KG * (1 / EConstants.M3_PER_BUSHEL);
                break;
            default:
                result = lbsPerBushelValue;
                break;
        }

        return result;
    }

    public static double ConvertBuToSelectedVolume(double bu)
    {
        double result = 0;
        switch (UnitSettings.Current.VolumeUnit)
        {
            case VolumeUnit.bu:
                result = bu;
                break;
            case VolumeUnit.m3:
                result = ConvertBuToM3(bu);
                break;
        }

        return result;
    }

    public static double RoundWeightToStepResolution(double weight)
    {
        if (UnitSettings.Current.ShouldApplyStepResolutionRounding())
        {
            // The step is truncated to an int, so a fractional step loses its fraction. Math.Round
            // uses banker's rounding here. With step 20, 1234 becomes 61.7, which rounds to 62,
            // giving 1240. An exact midpoint such as 1250 (62.5) rounds to the even 62, giving
            // 1240.
            weight = (int)UnitSettings.Current.WeightStep *
                     (int)Math.Round(weight / (int)UnitSettings.Current.WeightStep);
        }

        return weight;
    }

    public static string ConvertToSelectedTemperatureString(double cValue)
    {
        // N1 formatting shows one decimal place even for Celsius, which
        // ConvertToSelectedTemperature does not round.
        return $"{ConvertToSelectedTemperature(cValue):N1} {EnumHelper.ToString(UnitSettings.Current.TemperatureUnit, true)}";
    }

    public static double ConvertToSelectedTemperature(double cValue)
    {
        switch (UnitSettings.Current.TemperatureUnit)
        {
            case TemperatureUnit.C:
                return cValue;
            case TemperatureUnit.F:
                // Only Fahrenheit is rounded to one decimal place, so 20 °C becomes 68.0 and 36.67
                // °C becomes 98.0.
                return Math.Round(cValue * 9.0 / 5.0 + 32.0, 1);
        }

        return cValue;
    }

    public static double ConvertToSelectedArea(double area)
    {
        var result = area;

        // Areas are stored in acres. Any selected unit other than hectares returns the value
        // unchanged.
        if (UnitSettings.Current.AreaUnit == AreaUnit.ha)
        {
            result = ConvertAcToHa(area);
        }

        return result;
    }

    public static double ConvertAcToHa(double acres)
    {
        return acres / EConstants.ACRES_PER_HECTARE;
    }

    public static double ConvertHaToAc(double hectares)
    {
        return hectares * EConstants.ACRES_PER_HECTARE;
    }

    /// <summary>
    /// The input is in the currently selected unit, and any selection other than acres is treated
    /// as hectares. For example, with hectares selected and unit ac, 10 becomes 10 ×
    /// ACRES_PER_HECTARE. When the two units already match, the value is returned as is.
    /// </summary>
    public static double ConvertSelectedAreaUnitToUnit(double area, AreaUnit unit)
    {
        if (UnitSettings.Current.AreaUnit == AreaUnit.ac)
        {
            if (unit == AreaUnit.ha)
            {
                return ConvertAcToHa(area);
            }
        }
        else if (unit == AreaUnit.ac)
        {
            return ConvertHaToAc(area);
        }

        return area;
    }

    public static double ConvertSelectedDensityUnitToPoundsPerBushel(double densityValue)
    {
        double result;

        switch (UnitSettings.Current.DensityUnit)
        {
            case DensityUnit.PoundsPerBushel:
                result = densityValue;
                break;
            case DensityUnit.KgPerBushel:
                result = densityValue * EConstants.LB_PER_KG;
                break;
            case DensityUnit.PoundsPerCubicMeter:
                result = densityValue * EConstants.M3_PER_BUSHEL;
                break;
            case DensityUnit.KgPerCubicMeter:
                result = densityValue * EConstants.LB_PER_KG * EConstants.M3_PER_BUSHEL;
                break;
            default:
                result = densityValue;
                break;
        }

        return result;
    }

    public static double ConvertKmhToMih(double kmhValue)
    {
        return kmhValue * EConstants.MILES_PER_KM;
    }

    public static double ConvertSelectedSpeedUnitToKmh(double value)
    {
        // Speeds are stored in km/h, so mph input is divided back by MILES_PER_KM. Every other
        // selection passes through.
        return (UnitSettings.Current.SpeedUnit == SpeedUnit.mph ? value / EConstants.MILES_PER_KM : value);
    }

    public static double ConvertToSelectedSpeedUnit(double value)
    {
        return (UnitSettings.Current.SpeedUnit == SpeedUnit.mph ? value * EConstants.MILES_PER_KM : value);
    }
}
