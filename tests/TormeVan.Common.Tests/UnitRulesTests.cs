/*
 * Checks unit conversions, controller value formatting, date and id packing, the moving average
 * and resource strings. UnitManager and ControllerValueFormatter are static and follow the units
 * set through a UnitSettings. For that reason, each test that needs units first builds settings
 * over fresh in-memory preferences, then sets the units before calling them.
 */
using Microsoft.Maui.Storage;
using TormeVan.Common;
using TormeVan.Common.Common;
using TormeVan.Common.Converters;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using Xunit;

namespace TormeVan.Common.Tests;

/// <summary>
/// Preferences kept in memory, as the phone keeps them in its settings store.
/// </summary>
public class MemoryPreferences : IPreferences
{
    private readonly Dictionary<string, object> _values = new();
    public bool ContainsKey(string key, string sharedName = null) => _values.ContainsKey(key);
    public void Remove(string key, string sharedName = null) => _values.Remove(key);
    public void Clear(string sharedName = null) => _values.Clear();
    public void Set<T>(string key, T value, string sharedName = null) => _values[key] = value;
    public T Get<T>(string key, T defaultValue, string sharedName = null) => _values.TryGetValue(key, out var v) ? (T)v : defaultValue;
}

// UnitSettings.Current is shared, so these run one after another.
[Collection("units")]
public class UnitRulesTests
{
    /// <summary>
    /// New settings over empty preferences. The static helpers below follow whatever units are set
    /// through them.
    /// </summary>
    private static UnitSettings Units() => new(new VelmezoSavedProperties(new MemoryPreferences()), new WeightConverter());

    [Fact]
    public void WeightConverter_converts_between_units_and_rejects_a_bad_parameter()
    {
        var c = new WeightConverter();
        // One kilogram is 2.20462262185 pounds; the last argument is the number of decimal places
        // compared.
        Assert.Equal(2.20462262185, c.ConvertKgToUnit(1, WeightUnit.lbs), 9);
        Assert.Equal(0.5, c.ConvertKgToUnit(500, WeightUnit.t), 9);
        Assert.Equal(500, c.ConvertWeightValueToKg(0.5, WeightUnit.t), 9);
        // A density of 0 gives 0 bushels.
        Assert.Equal(0, c.ConvertKgToBushels(100, 0));
        Assert.Equal(c.ConvertKgToBushels(100, 56) * EConstants.M3_PER_BUSHEL, c.ConvertKgToSelectedVolumeUnit(100, VolumeUnit.m3, 56), 9);
        Assert.Equal(100, c.ConvertBushelsToKg(c.ConvertKgToBushels(100, 56), 56), 9);
        // A unit name passed as the converter parameter is refused with ArgumentException.
        Assert.Throws<ArgumentException>(() => c.Convert(1.0, typeof(double), "kg", null));
    }

    [Fact]
    public void UnitManager_follows_the_selected_units()
    {
        var units = Units();
        units.SetActiveWeightStepResolution(ProductValueResolution.Twenty);
        // With a step of twenty, 1234 rounds to the nearest multiple of 20, which is 1240.
        Assert.Equal(1240, UnitManager.RoundWeightToStepResolution(1234));
        units.SetActiveProductUnit(WeightUnit.t);
        // In tonnes, the same kilogram value is left unrounded.
        Assert.Equal(1234, UnitManager.RoundWeightToStepResolution(1234));
        Assert.Equal(1.5, UnitManager.ConvertToSelectedWeight(1500), 9);
        units.SetActiveProductUnit(VolumeUnit.m3);
        Assert.Equal(UnitManager.ConvertBuToM3(10), UnitManager.ConvertBuToSelectedVolume(10), 9);
        units.SetActiveTemperatureUnit(TemperatureUnit.F);
        // 20 °C is 68 °F, formatted with one decimal place and the unit.
        Assert.Equal("68.0 °F", UnitManager.ConvertToSelectedTemperatureString(20));
        units.SetActiveAreaUnit(AreaUnit.ha);
        Assert.Equal(1, UnitManager.ConvertToSelectedArea(EConstants.ACRES_PER_HECTARE), 9);
        Assert.Equal(EConstants.ACRES_PER_HECTARE, UnitManager.ConvertSelectedAreaUnitToUnit(1, AreaUnit.ac), 9);
        units.SetActiveDensityUnit(DensityUnit.KgPerBushel);
        Assert.Equal(56, UnitManager.ConvertSelectedDensityUnitToPoundsPerBushel(UnitManager.ConvertToSelectedDensity(56)), 9);
        units.SetActiveSpeedUnit(SpeedUnit.mph);
        Assert.Equal(10, UnitManager.ConvertSelectedSpeedUnitToKmh(UnitManager.ConvertToSelectedSpeedUnit(10)), 9);
    }

    [Fact]
    public void ControllerValueFormatter_scales_clamps_and_limits_decimals()
    {
        var units = Units();
        // Negative input is clamped to 0, and 15.5 becomes 155 tenths.
        Assert.Equal(0u, ControllerValueFormatter.RoundDoubleToUInt10ths(-5));
        Assert.Equal(155u, ControllerValueFormatter.RoundDoubleToUInt10ths(15.5));
        // The long calibration value is divided down, so 1500000000 becomes 1.5.
        Assert.Equal(1.5, ControllerValueFormatter.UnscaleLongCalibrationValue(1500000000));
        units.SetActiveDensityUnit(DensityUnit.PoundsPerBushel);
        // Pounds per bushel keeps one decimal place, and kilograms per cubic metre keeps three.
        Assert.Equal(56.1, ControllerValueFormatter.LimitDensityDecimals(56.123));
        units.SetActiveDensityUnit(DensityUnit.KgPerCubicMeter);
        Assert.Equal(56.123, ControllerValueFormatter.LimitDensityDecimals(56.12345));
        units.SetActiveVolumeUnit(VolumeUnit.bu);
        Assert.Equal(12.3, ControllerValueFormatter.LimitVolumeDecimals(12.34));
    }

    [Fact]
    public void UIntDateTimeConverter_packs_and_unpacks_dates()
    {
        var when = new DateTime(2024, 3, 15, 13, 45, 30, 250);
        var date = UIntDateTimeConverter.GetUintDate(when);
        // The year is packed from bit 9, the zero-based month from bit 5 (2 for the third month)
        // and the day in the low bits.
        Assert.Equal((2024u << 9) | (2u << 5) | 15u, date);
        Assert.Equal(when, UIntDateTimeConverter.GetDateTime(date, UIntDateTimeConverter.GetUintTime(when)));
        // A packed time of 0 gives DateTime.MinValue, not midnight of the date.
        Assert.Equal(DateTime.MinValue, UIntDateTimeConverter.GetDateTime(date, 0));
    }

    [Fact]
    public void IdConverter_splits_and_joins_guids()
    {
        var guid = Guid.NewGuid();
        IdConverter.SetIdAndExtendedFromGuid(guid, out var id, out var extended);
        Assert.Equal(guid, IdConverter.GetGuidFromIdAndExtended(id, extended));
        // Zero id and extended parts give Guid.Empty.
        Assert.Equal(Guid.Empty, IdConverter.GetGuidFromIdAndExtended(0, 0));
    }

    [Fact]
    public void MovingAverage_averages_over_its_window()
    {
        var average = new MovingAverage(3, 1);
        average.AddSample(2);
        average.AddSample(3);
        // With a window of 3, the samples 2, 3 and 4 average to 3. ClearSamples then returns 0.
        Assert.Equal(3, average.AddSample(4));
        Assert.Equal(0, average.ClearSamples());
        // A window of 0 is refused.
        Assert.Throws<ArgumentOutOfRangeException>(() => new MovingAverage(0));
    }

    [Fact]
    public void ResourceStrings_are_read_from_the_embedded_resource()
    {
        // The text is read from the embedded resource, so this fails if the resource is not in the
        // assembly.
        Assert.Equal("Connect as master", ResourceStrings.ConnectAsMaster);
    }
}
