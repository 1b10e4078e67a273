/*
 * A MAUI view that shows a scale reading stored in kilograms as text in the user's chosen weight
 * or volume unit, both as the gross value and as the value net of a zero point. Each bindable
 * property except LabelStyle has a change callback that funnels into UpdateValueLabels, so any
 * input change rebuilds both texts from the current property values. UnitSettings supplies the
 * unit choice, the converters, rounding and the unit suffix. The view also subscribes to its
 * ProductUnitChanged event so the text is redrawn when the unit changes elsewhere. Nothing is
 * rendered until UnitSettings is non-null.
 */
using TormeVan.Common;
using TormeVan.Common.Enums;

namespace TormeVan.Maui.Features.Dashboard.Controls;

public partial class ZeroPointValueWithDensityLabel : ContentView
{

    public ZeroPointValueWithDensityLabel()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Has no change callback, so setting it never triggers a recompute of the texts.
    /// </summary>
    public static readonly BindableProperty LabelStyleProperty = BindableProperty.Create(nameof(LabelStyle), typeof(Style), typeof(ZeroPointValueWithDensityLabel), default(Style), BindingMode.OneWay);
    public Style LabelStyle
    {
        get { return (Style)GetValue(LabelStyleProperty); }
        set { SetValue(LabelStyleProperty, value); }
    }

    /// <summary>
    /// Prepended to both the gross and net strings, but not to the plain "0" shown when there is no
    /// zero point.
    /// </summary>
    public static readonly BindableProperty PrefixProperty = BindableProperty.Create(nameof(Prefix), typeof(string), typeof(string), string.Empty, BindingMode.OneWay, null, PrefixPropertyChanged);
    public string Prefix
    {
        get { return (string)GetValue(PrefixProperty); }
        set { SetValue(PrefixProperty, value); }
    }
    private static void PrefixPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var label = (ZeroPointValueWithDensityLabel)bindable;
        UpdateValueLabels(label);
    }

    /// <summary>
    /// Raw reading in kilograms, before any unit conversion or zero-point subtraction.
    /// </summary>
    public static readonly BindableProperty KgValueProperty = BindableProperty.Create(nameof(KgValue), typeof(double), typeof(ZeroPointValueWithDensityLabel), 0.0, BindingMode.OneWay, null, KgValuePropertyChanged);
    public double KgValue
    {
        get { return (double)GetValue(KgValueProperty); }
        set { SetValue(KgValueProperty, value); }
    }

    /// <summary>
    /// Only used for volume units, where it is handed to the kg-to-bushel or kg-to-m3 conversion.
    /// </summary>
    public static readonly BindableProperty BushelDensityProperty = BindableProperty.Create(nameof(BushelDensity), typeof(double), typeof(ZeroPointValueWithDensityLabel), 0.0, BindingMode.OneWay, null, BushelDensityPropertyChanged);
    public double BushelDensity
    {
        get { return (double)GetValue(BushelDensityProperty); }
        set { SetValue(BushelDensityProperty, value); }
    }

    /// <summary>
    /// Until this is set, UpdateValueLabels leaves both text labels untouched.
    /// </summary>
    public static readonly BindableProperty UnitSettingsProperty = BindableProperty.Create(nameof(UnitSettings), typeof(IUnitSettings), typeof(ZeroPointValueWithDensityLabel), default(IUnitSettings), BindingMode.OneWay, null, UnitSettingsPropertyChanged);
    public IUnitSettings UnitSettings
    {
        get { return (IUnitSettings)GetValue(UnitSettingsProperty); }
        set { SetValue(UnitSettingsProperty, value); }
    }

    /// <summary>
    /// Defaults to true, so the short unit string is appended unless turned off.
    /// </summary>
    public static readonly BindableProperty ShowUnitsProperty = BindableProperty.Create(nameof(ShowUnits), typeof(bool), typeof(ZeroPointValueWithDensityLabel), true, BindingMode.OneWay, null, ShowUnitsPropertyChanged);
    public bool ShowUnits
    {
        get { return (bool)GetValue(ShowUnitsProperty); }
        set { SetValue(ShowUnitsProperty, value); }
    }

    /// <summary>
    /// Defaults to false; when true both values are snapped by RoundValueToStepResolution before
    /// formatting.
    /// </summary>
    public static readonly BindableProperty ApplyRoundingProperty = BindableProperty.Create(nameof(ApplyRounding), typeof(bool), typeof(ZeroPointValueWithDensityLabel), false, BindingMode.OneWay, null, ApplyRoundingPropertyChanged);
    public bool ApplyRounding
    {
        get { return (bool)GetValue(ApplyRoundingProperty); }
        set { SetValue(ApplyRoundingProperty, value); }
    }

    /// <summary>
    /// A non-zero value swaps which text shows the net value; zero means no tare is in effect.
    /// </summary>
    public static readonly BindableProperty ZeroPointValueProperty = BindableProperty.Create(nameof(ZeroPointValue), typeof(double), typeof(ZeroPointValueWithDensityLabel), 0.0, BindingMode.OneWay, null, ZeroPointValueChanged);
    public double ZeroPointValue
    {
        get { return (double)GetValue(ZeroPointValueProperty); }
        set { SetValue(ZeroPointValueProperty, value); }
    }
    private static void ZeroPointValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var label = (ZeroPointValueWithDensityLabel)bindable;
        UpdateValueLabels(label);
    }

    private static void KgValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var label = (ZeroPointValueWithDensityLabel)bindable;
        UpdateValueLabels(label);
    }

    private static void BushelDensityPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var label = (ZeroPointValueWithDensityLabel)bindable;
        UpdateValueLabels(label);
    }

    /// <summary>
    /// Kept per instance so the exact delegate can later be removed from the settings object it was
    /// attached to.
    /// </summary>
    EventHandler<string> _unitChangeHandler;
    private static void UnitSettingsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var label = (ZeroPointValueWithDensityLabel)bindable;

        // Detach from the previous settings so a replaced settings object no longer refreshes this
        // view.
        if (oldValue is IUnitSettings oldSettings)
            oldSettings.ProductUnitChanged -= label._unitChangeHandler;

        if (newValue is IUnitSettings newSettings)
        {
            // Removes any handler already attached before creating a new one, so the same settings
            // object never ends up holding two subscriptions from this view.
            newSettings.ProductUnitChanged -= label._unitChangeHandler;

            label._unitChangeHandler = (s, e) => UpdateValueLabels(label);

            newSettings.ProductUnitChanged += label._unitChangeHandler;
        }

        // Refresh immediately, since the unit, converter and suffix may all differ in the new
        // settings.
        UpdateValueLabels(label);
    }

    private static void ApplyRoundingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var label = (ZeroPointValueWithDensityLabel)bindable;
        UpdateValueLabels(label);
    }

    private static void ShowUnitsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var label = (ZeroPointValueWithDensityLabel)bindable;
        UpdateValueLabels(label);
    }

    /// <summary>
    /// Reads UnitSettings without a null check; UpdateValueLabels only reads this inside its own
    /// null check. Kilograms and cubic metres get three decimals, every other unit none, e.g.
    /// 1234.5678 in kg gives "1,234.568" and in lb gives "1,235" under a culture with comma
    /// grouping.
    /// </summary>
    public string StringFormat =>
        UnitSettings.UnitType switch
        {
            UnitType.Weight => UnitSettings.WeightUnit != WeightUnit.kg ? "{0:#,##0}" : "{0:#,##0.000}",
            UnitType.Volume => UnitSettings.VolumeUnit != VolumeUnit.m3 ? "{0:#,##0}" : "{0:#,##0.000}",
            _ => "{0:#,##0}"
        };

    /// <summary>
    /// Recomputes both strings from all current property values each time, so the call order of the
    /// property callbacks does not matter.
    /// </summary>
    private static void UpdateValueLabels(ZeroPointValueWithDensityLabel valueLabel)
    {
        var unitSettings = valueLabel.UnitSettings;
        var kgValue = valueLabel.KgValue;
        var zeroPointValue = valueLabel.ZeroPointValue;
        var densityForCalc = valueLabel.BushelDensity;

        double primaryValue = 0;
        double secondaryValue = 0;

        var showUnits = valueLabel.ShowUnits;
        var applyRounding = valueLabel.ApplyRounding;
        var units = string.Empty;

        // With no settings the previous texts stay as they were; nothing is cleared.
        if (unitSettings is not null)
        {
            switch (unitSettings.UnitType)
            {
                case UnitType.Weight:
                    primaryValue = (double)unitSettings.WeightConverter.Convert(kgValue, typeof(double), unitSettings.WeightUnit, null);
                    // The zero point is subtracted in kilograms before conversion, so the net
                    // value goes through the same converter as the gross.
                    secondaryValue = (double)unitSettings.WeightConverter.Convert(kgValue - zeroPointValue, typeof(double), unitSettings.WeightUnit, null);
                    break;

                case UnitType.Volume:
                    switch (unitSettings.VolumeUnit)
                    {
                        case VolumeUnit.bu:
                            primaryValue = unitSettings.WeightConverter.ConvertKgToBushels(kgValue, densityForCalc);
                            secondaryValue = unitSettings.WeightConverter.ConvertKgToBushels(kgValue - zeroPointValue, densityForCalc);
                            break;

                        case VolumeUnit.m3:
                            primaryValue = unitSettings.WeightConverter.ConvertKgToM3(kgValue, densityForCalc);
                            secondaryValue = unitSettings.WeightConverter.ConvertKgToM3(kgValue - zeroPointValue, densityForCalc);
                            break;

                        // Any volume unit other than bushels or cubic metres throws; a UnitType
                        // that is neither weight nor volume falls through with both values left at
                        // 0.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;

            }

            // Rounding is applied before formatting, so the displayed digits reflect the step
            // resolution rather than the format's precision.
            if (applyRounding)
            {
                primaryValue = unitSettings.RoundValueToStepResolution(primaryValue);
                secondaryValue = unitSettings.RoundValueToStepResolution(secondaryValue);
            }

            // The leading space separates the number from the unit suffix.
            if (showUnits)
                units = $" {unitSettings.CurrentProductUnitStringShort}";

            var primaryValueString = string.Format(valueLabel.StringFormat, primaryValue);
            primaryValueString = valueLabel.Prefix + primaryValueString + units;

            var secondaryValueString = string.Format(valueLabel.StringFormat, secondaryValue);
            secondaryValueString = valueLabel.Prefix + secondaryValueString + units;

            // Example in kg with KgValue 1500 and ZeroPointValue 500: gross is 1500 and net is
            // 1000, so PrimaryText shows "1,000.000" plus units and SecondaryTextLabel shows
            // "1,500.000" plus units.
            if (valueLabel.ZeroPointValue != 0)
            {
                valueLabel.PrimaryText.Text = secondaryValueString;
                valueLabel.SecondaryTextLabel.Text = primaryValueString;
            }
            else
            {
                valueLabel.PrimaryText.Text = primaryValueString;
                // With no zero point the secondary label shows a bare "0", without prefix,
                // formatting or units.
                valueLabel.SecondaryTextLabel.Text = "0";
            }
        }
    }
}
