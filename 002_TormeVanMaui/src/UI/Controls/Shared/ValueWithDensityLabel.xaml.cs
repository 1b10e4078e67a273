/*
 * Shows a mass given in kilograms as formatted text in the weight or volume unit chosen by a
 * bindable IUnitSettings, with a bushel density used for volume conversions. Each bindable
 * property's change callback funnels into UpdateValueLabels. That method converts the value,
 * optionally rounds it, formats it with StringFormat, adds Prefix and a unit suffix, and writes
 * the result into the read-only Text property. The control also subscribes to the settings'
 * ProductUnitChanged event, so a unit change inside the settings object refreshes the text even
 * when no property of the control changes.
 */
using System;
using TormeVan.Common.Enums;

namespace TormeVan.Maui.UI.Controls.Shared;

public partial class ValueWithDensityLabel
{
    /// <summary>
    /// Holds the exact delegate instance attached to the current settings, so that same instance
    /// can be detached when UnitSettings is replaced.
    /// </summary>
    private EventHandler<string> _unitChangeHandler;

    public static readonly BindableProperty LabelStyleProperty =
        BindableProperty.Create(nameof(LabelStyle), typeof(Style), typeof(ValueWithDensityLabel));

    /// <summary>
    /// Text is computed output; its setter is private and only UpdateValueLabels writes it.
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(ValueWithDensityLabel), string.Empty);

    public static readonly BindableProperty PrefixProperty =
        BindableProperty.Create(nameof(Prefix), typeof(string), typeof(string), string.Empty, 
            propertyChanged: PrefixPropertyChanged);

    public static readonly BindableProperty ShowSignProperty =
        BindableProperty.Create(nameof(ShowSign), typeof(bool), typeof(ValueWithDensityLabel), false, 
            propertyChanged: ShowSignPropertyChanged);
    
    public static readonly BindableProperty KgValueProperty =
        BindableProperty.Create(nameof(KgValue), typeof(double), typeof(ValueWithDensityLabel), 0d, 
            BindingMode.OneWay, null, KgValuePropertyChanged);
    
    /// <summary>
    /// Only the bushel and cubic metre conversions read this density; the weight conversion ignores
    /// it.
    /// </summary>
    public static readonly BindableProperty BushelDensityProperty =
        BindableProperty.Create(nameof(BushelDensity), typeof(double), typeof(ValueWithDensityLabel), 0d, 
            BindingMode.OneWay, null, BushelDensityPropertyChanged);

    public static readonly BindableProperty UnitSettingsProperty =
        BindableProperty.Create(nameof(UnitSettings), typeof(TormeVan.Common.IUnitSettings), typeof(ValueWithDensityLabel), default(TormeVan.Common.IUnitSettings), 
            propertyChanged: UnitSettingsPropertyChanged);

    public static readonly BindableProperty ShowUnitsProperty =
        BindableProperty.Create(nameof(ShowUnits), typeof(bool), typeof(ValueWithDensityLabel), true, 
            propertyChanged: ShowUnitsPropertyChanged);
    
    public static readonly BindableProperty ApplyRoundingProperty =
        BindableProperty.Create(nameof(ApplyRounding), typeof(bool), typeof(ValueWithDensityLabel), false, 
            propertyChanged: ApplyRoundingPropertyChanged);
    
    public ValueWithDensityLabel()
    {
        InitializeComponent();
    }
    
    public Style LabelStyle
    {
        get => (Style)GetValue(LabelStyleProperty);
        set => SetValue(LabelStyleProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        private set => SetValue(TextProperty, value);
    }
    
    public string Prefix
    {
        get => (string)GetValue(PrefixProperty);
        set => SetValue(PrefixProperty, value);
    }

    private static void PrefixPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabels((ValueWithDensityLabel)bindable);
    }
    
    public bool ShowSign
    {
        get => (bool)GetValue(ShowSignProperty);
        set => SetValue(ShowSignProperty, value);
    }
    
    /// <summary>
    /// Tonnes and cubic metres get three decimals, and every other case gets whole numbers, both
    /// with thousands grouping; for example, 1234.5678 in tonnes formats as "1,234.568" under an
    /// English culture. The getter dereferences UnitSettings without a null check, so reading it
    /// while UnitSettings is null throws NullReferenceException; UpdateValueLabels reads it only
    /// inside its null check.
    /// </summary>
    public string StringFormat
    {
        get => UnitSettings.UnitType == UnitType.Weight 
            ? UnitSettings.WeightUnit == WeightUnit.t ? "{0:#,##0.000}" : "{0:#,##0}" 
            : UnitSettings.UnitType == UnitType.Volume && UnitSettings.VolumeUnit == VolumeUnit.m3 ? "{0:#,##0.000}" : "{0:#,##0}";
    }

    public double KgValue
    {
        get =>(double)GetValue(KgValueProperty);
        set => SetValue(KgValueProperty, value);
    }

    public double BushelDensity
    {
        get => (double)GetValue(BushelDensityProperty);
        set => SetValue(BushelDensityProperty, value);
    }
    
    public TormeVan.Common.IUnitSettings UnitSettings
    {
        get =>(TormeVan.Common.IUnitSettings)GetValue(UnitSettingsProperty);
        set => SetValue(UnitSettingsProperty, value);
    }

    public bool ShowUnits
    {
        get =>(bool)GetValue(ShowUnitsProperty);
        set => SetValue(ShowUnitsProperty, value);
    }
    
    public bool ApplyRounding
    {
        get =>(bool)GetValue(ApplyRoundingProperty);
        set => SetValue(ApplyRoundingProperty, value);
    }

    private static void KgValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabels((ValueWithDensityLabel)bindable);
    }
    
    private static void BushelDensityPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabels((ValueWithDensityLabel)bindable);
    }
    
    private static void UnitSettingsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        //Out with the old
        var valueLabel = (ValueWithDensityLabel)bindable;
        // Detaching from the previous settings stops them from refreshing this control after they
        // are replaced.
        if (oldValue is TormeVan.Common.IUnitSettings oldSettings)
        {
            oldSettings.ProductUnitChanged -= valueLabel._unitChangeHandler;
        }
        
        //In with the new
        if (newValue is TormeVan.Common.IUnitSettings newSettings)
        {
            // Removing the stored delegate before a new one is made keeps a stale copy from
            // staying attached to the new settings.
            newSettings.ProductUnitChanged -= valueLabel._unitChangeHandler;
            // The lambda captures this control and ignores both the sender and the string
            // argument; every unit change simply recomputes the text.
            valueLabel._unitChangeHandler = (_, _) => UpdateValueLabels(valueLabel);
            newSettings.ProductUnitChanged += valueLabel._unitChangeHandler;
        }
        
        // Refreshes immediately so the text reflects the new settings without waiting for
        // ProductUnitChanged to fire.
        UpdateValueLabels(valueLabel);
    }
    
    private static void ShowSignPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabels((ValueWithDensityLabel)bindable);
    }
    
    private static void ApplyRoundingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabels((ValueWithDensityLabel)bindable);
    }
    
    private static void ShowUnitsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabels((ValueWithDensityLabel)bindable);
    }

    /// <summary>
    /// Recomputes Text from the current values of all properties, so the order in which properties
    /// are assigned does not affect the final text. When UnitSettings is null nothing happens and
    /// Text keeps its previous value, which starts as an empty string.
    /// </summary>
    private static void UpdateValueLabels(ValueWithDensityLabel valueLabel)
    {
        // Get the IUnitSettings a convert the current value to the various unit types
        var unitSettings = valueLabel.UnitSettings;
        var kgValue = valueLabel.KgValue;
        var bushelDensity = valueLabel.BushelDensity;
        var convertedValue = 0d;
        var showUnits = valueLabel.ShowUnits;
        var applyRounding = valueLabel.ApplyRounding;

        var unitString = string.Empty;

        if (unitSettings != null)
        {
            // A UnitType other than Weight or Volume leaves convertedValue at 0, and that 0 is
            // still formatted and shown.
            switch (unitSettings.UnitType)
            {
                case UnitType.Weight:
                    // The weight path uses the converter's value-converter style Convert, with the
                    // target WeightUnit passed as the parameter, and casts the result to double.
                    convertedValue = (double)unitSettings.WeightConverter.Convert(kgValue, typeof(double), unitSettings.WeightUnit, null);
                    break;
                case UnitType.Volume:
                    switch (unitSettings.VolumeUnit)
                    {
                        case VolumeUnit.bu:
                            convertedValue = unitSettings.WeightConverter.ConvertKgToBushels(kgValue, bushelDensity);
                            break;
                        case VolumeUnit.m3:
                            convertedValue = unitSettings.WeightConverter.ConvertKgToM3(kgValue, bushelDensity);
                            break;
                        default:
                            // Any volume unit other than bushels or cubic metres throws
                            // ArgumentOutOfRangeException out of whichever property callback
                            // triggered the update.
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
            }

            if (applyRounding)
            {
                // Rounding to the step resolution happens before formatting, so StringFormat's own
                // rounding only affects what remains.
                convertedValue = unitSettings.RoundValueToStepResolution(convertedValue);
            }

            if (showUnits)
            {
                // The leading space separates the number from the unit abbreviation; when
                // ShowUnits is false the suffix stays empty.
                unitString = " " + unitSettings.CurrentProductUnitStringShort;
            }
            
            var convertedValueText = string.Format(valueLabel.StringFormat, convertedValue);
            // With Prefix "~", a converted 1234.6 in a whole-number format gives "1,235", then
            // "~1,235", followed by the unit suffix if one is shown.
            convertedValueText = valueLabel.Prefix + convertedValueText + unitString;
            valueLabel.Text = convertedValueText;
        }
    }
}
