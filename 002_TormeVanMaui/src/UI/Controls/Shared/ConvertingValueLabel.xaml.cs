/*
 * Shows a weight or volume quantity as formatted text in the unit chosen by a bound unit-settings
 * object. Every bindable input change, and each ProductUnitChanged event from the current
 * settings, goes to UpdateValueLabel. That method uses CurrentUnitType to pick kilograms or
 * bushels as the source, then converts, optionally rounds, formats and writes the read-only Text
 * property. The settings object supplies the chosen units, the converter, the rounding and the
 * change event. The control keeps one handler delegate so it can unsubscribe when the settings are
 * replaced, and Text stays unchanged until both CurrentUnitType and UnitSettings are usable.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Common.Converters;
using System;

namespace TormeVan.Maui.UI.Controls.Shared;

public partial class ConvertingValueLabel : ContentView
{
    public ConvertingValueLabel()
    {
        InitializeComponent();
    }

    public readonly static BindableProperty TextProperty = BindableProperty.Create(
        propertyName: nameof(Text),
        returnType: typeof(string),
        declaringType: typeof(ConvertingValueLabel),
        defaultValue: string.Empty,
        defaultBindingMode: BindingMode.OneWay);

    public string Text
    {
        get => (string)GetValue(TextProperty);
        // Private setter: only UpdateValueLabel writes Text, and bindings read it one-way.
        private set => SetValue(TextProperty, value);
    }

    public readonly static BindableProperty LabelStyleProperty = BindableProperty.Create(
        propertyName: nameof(LabelStyle),
        returnType: typeof(Style),
        declaringType: typeof(ConvertingValueLabel),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay);

    public Style LabelStyle
    {
        get => (Style)GetValue(LabelStyleProperty);
        set => SetValue(LabelStyleProperty, value);
    }

    public readonly static BindableProperty ValueKgProperty = BindableProperty.Create(
        propertyName: nameof(ValueKg),
        returnType: typeof(double),
        declaringType: typeof(ConvertingValueLabel),
        defaultValue: 0.0,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: ValueKgPropertyChanged);

    public double ValueKg
    {
        get => (double)GetValue(ValueKgProperty);
        set => SetValue(ValueKgProperty, value);
    }
    
    public readonly static BindableProperty ValueBushelProperty = BindableProperty.Create(
        propertyName: nameof(ValueBushel),
        returnType: typeof(double),
        declaringType: typeof(ConvertingValueLabel),
        defaultValue: 0.0,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: ValueBushelPropertyChanged);

    public double ValueBushel
    {
        get => (double)GetValue(ValueBushelProperty);
        set => SetValue(ValueBushelProperty, value);
    }

    public readonly static BindableProperty ApplyRoundingProperty = BindableProperty.Create(
        propertyName: nameof(ApplyRounding),
        returnType: typeof(bool),
        declaringType: typeof(ValueWithDensityLabel),
        defaultValue: false,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: ApplyRoundingPropertyChanged);

    public bool ApplyRounding
    {
        get => (bool)GetValue(ApplyRoundingProperty);
        set => SetValue(ApplyRoundingProperty, value);
    }

    public readonly static BindableProperty ShowUnitsProperty = BindableProperty.Create(
        propertyName: nameof(ShowUnits),
        returnType: typeof(bool),
        declaringType: typeof(ConvertingValueLabel),
        defaultValue: true,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: ShowUnitsPropertyChanged);

    public bool ShowUnits
    {
        get => (bool)GetValue(ShowUnitsProperty);
        set => SetValue(ShowUnitsProperty, value);
    }

    public readonly static BindableProperty CurrentUnitTypeProperty = BindableProperty.Create(
        propertyName: nameof(CurrentUnitType),
        returnType: typeof(object),
        declaringType: typeof(ConvertingValueLabel),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: UnitTypePropertyChanged);

    /// <summary>
    /// Typed as object so either a UnitType value or its name as a string can be bound.
    /// UpdateValueLabel formats it as text and parses it with Enum.TryParse, so null or an unknown
    /// name leaves Text unchanged.
    /// </summary>
    public object CurrentUnitType
    {
        get => GetValue(CurrentUnitTypeProperty);
        set => SetValue(CurrentUnitTypeProperty, value);
    }
    
    public readonly static BindableProperty UnitSettingsProperty = BindableProperty.Create(
        propertyName: nameof(UnitSettings),
        returnType: typeof(IUnitSettings),
        declaringType: typeof(ConvertingValueLabel),
        defaultValue: null,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: UnitSettingsPropertyChanged);

    public IUnitSettings UnitSettings
    {
        get => (IUnitSettings)GetValue(UnitSettingsProperty);
        set => SetValue(UnitSettingsProperty, value);
    }

    static void ValueKgPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabel((ConvertingValueLabel)bindable);
    }

    static void ValueBushelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabel((ConvertingValueLabel)bindable);
    }

    static void ApplyRoundingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabel((ConvertingValueLabel)bindable);
    }

    static void ShowUnitsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabel((ConvertingValueLabel)bindable);
    }

    static void UnitTypePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabel((ConvertingValueLabel)bindable);
    }

    /// <summary>
    /// Kept so that the same delegate instance can be removed from the previous settings when
    /// UnitSettings changes; a fresh lambda would not match on unsubscription.
    /// </summary>
    EventHandler<string> _unitChangeHandler;
    
    static void UnitSettingsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var label = (ConvertingValueLabel)bindable;
        
        if (oldValue is IUnitSettings oldSettings)
        {
            oldSettings.ProductUnitChanged -= label._unitChangeHandler;
        }
            
        if (newValue is IUnitSettings newSettings)
        {
            // Drops this control's earlier delegate from the incoming settings before a new one is
            // attached, so a settings object does not call this control through two handlers.
            newSettings.ProductUnitChanged -= label._unitChangeHandler;
            label._unitChangeHandler = (s, e) => UpdateValueLabel(label);
            newSettings.ProductUnitChanged += label._unitChangeHandler;
        }

        // Refreshes at once so the text reflects the new settings without waiting for a
        // unit-change event.
        UpdateValueLabel(label);
    }

    /// <summary>
    /// Decimal places follow UnitSettings.UnitType, not CurrentUnitType: three decimals for kg or
    /// m3, none otherwise, with thousands grouped. This is read only from UpdateValueLabel after
    /// UnitSettings has been checked for null. Example: 1234.5 formats as "1,234.500" with the kg
    /// format and "1,235" with the integer format, with separators that depend on the current
    /// culture.
    /// </summary>
    string StringFormat
    {
        get
        {
           switch (UnitSettings.UnitType)
            {
                case UnitType.Weight:
                    return UnitSettings.WeightUnit == WeightUnit.kg ? "{0:#,##0.000}" : "{0:#,##0}";
                case UnitType.Volume:
                    return UnitSettings.VolumeUnit == VolumeUnit.m3 ? "{0:#,##0.000}" : "{0:#,##0}";
                default:
                    return "{0:#,##0}";
            }
        }
    }

    static void UpdateValueLabel(ConvertingValueLabel weightLabel)
    {
        var targetUnitString = $"{weightLabel.CurrentUnitType}";

        var unitSettings = weightLabel.UnitSettings;
        bool applyRounding = weightLabel.ApplyRounding;
        bool showUnits = weightLabel.ShowUnits;
        
        // Both guards must pass; otherwise the method returns without touching Text, so the
        // previous text (initially empty) stays.
        if (Enum.TryParse<UnitType>(targetUnitString, out var targetUnit) && unitSettings is not null)
        {
            // For a UnitType other than Weight or Volume, these defaults survive, which gives "0"
            // followed by a space when units are shown.
            var units = string.Empty;
            var valueToConvert = 0.0;

            switch (targetUnit)
            {
                case UnitType.Weight:
                    var targetWeightUnit = unitSettings.WeightUnit;
                    double kgValue = weightLabel.ValueKg;
                    var converter = unitSettings.WeightConverter;
                    units = $"{targetWeightUnit}";
                    // The target WeightUnit is passed as the converter parameter, and the result
                    // is cast to double, so the converter must return a boxed double.
                    valueToConvert = (double)converter.Convert(kgValue, typeof(double), targetWeightUnit, null);
                    break;
                case UnitType.Volume:
                    var targetVolumeUnit = unitSettings.VolumeUnit;
                    double buValue = weightLabel.ValueBushel;
                    // Volume units are named through EnumHelper, while weight uses the raw enum
                    // name.
                    units = EnumHelper.ToString(targetVolumeUnit, true);
                    switch (targetVolumeUnit)
                    {
                        case VolumeUnit.bu:
                            // Bushels are the source unit, so the value is used as it is.
                            valueToConvert = buValue;
                            break;
                        case VolumeUnit.m3:
                            // Cubic metres are derived from the bushel value, so ValueBushel must be set
                            // for volume display. ValueKg is ignored here.
                            valueToConvert = UnitManager.ConvertBuToSelectedVolume(buValue);
                            break;
                        default:
                            // Any VolumeUnit other than bu or m3 throws out of the
                            // property-changed callback.
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
            }

            // Rounding is applied after conversion, in the target unit, and before formatting.
            if (applyRounding)
                valueToConvert = unitSettings.RoundValueToStepResolution(valueToConvert);
            
            var displayStr = string.Format(weightLabel.StringFormat, valueToConvert);
            // Example: 12.5 in m3 with ShowUnits true becomes "12.500" plus a space and the
            // EnumHelper name of the unit.
            displayStr = showUnits ? $"{displayStr} {units}" : displayStr;
            weightLabel.Text = displayStr;
        }
    }
}
