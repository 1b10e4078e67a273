/*
 * A MAUI content view that shows a fill bar and a "progress/capacity unit" text for a load
 * measured either by weight or by volume. Raw values arrive through bindable properties. Each
 * change to the weight, volume, unit type, rounding flag or unit settings runs one static refresh.
 * That refresh picks weight or volume, copies the raw pair into Progress and Maximum, scales the
 * bar to their ratio, converts to the display unit and rewrites the text. Until UnitSettings is
 * set the refresh returns early, so the constructor's "0/0" stays. The control also listens to the
 * settings' product-unit event, and moves that subscription whenever the settings object is
 * replaced.
 */
using TormeVan.Common;
using TormeVan.Common.Converters;
using TormeVan.Common.Enums;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace TormeVan.Maui.UI.Controls.Shared;

public partial class LabelledGaugeControl : ContentView
{
    /// <summary>
    /// Progress and Maximum are overwritten by every refresh that reaches the weight or volume
    /// branch, so values bound into them only last until the next refresh.
    /// </summary>
    public static readonly BindableProperty ProgressProperty =
        BindableProperty.Create(nameof(Progress), typeof(double), typeof(LabelledGaugeControl), defaultValue: 0.0,
            defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty MaximumProperty =
        BindableProperty.Create(nameof(Maximum), typeof(double), typeof(LabelledGaugeControl), defaultValue: 0.0,
            defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// The changed callbacks of this and the other three value properties below all rerun the same
    /// refresh with the control's current values.
    /// </summary>
    public static readonly BindableProperty WeightKgProperty =
        BindableProperty.Create(nameof(WeightKg), typeof(double), typeof(LabelledGaugeControl), 0.0,
            BindingMode.TwoWay, propertyChanged: WeightKgPropertyChanged);

    public static readonly BindableProperty WeightKgCapacityProperty =
        BindableProperty.Create(nameof(WeightKgCapacity), typeof(double), typeof(LabelledGaugeControl), 0.0,
            BindingMode.TwoWay, propertyChanged: WeightKgCapacityPropertyChanged);

    public static readonly BindableProperty VolumeBushelsProperty =
        BindableProperty.Create(nameof(VolumeBushels), typeof(double), typeof(LabelledGaugeControl), 0.0,
            BindingMode.TwoWay, propertyChanged: VolumeBushelsPropertyChanged);

    public static readonly BindableProperty VolumeBushelsCapacityProperty =
        BindableProperty.Create(nameof(VolumeBushelsCapacity), typeof(double), typeof(LabelledGaugeControl), 0.0,
            BindingMode.TwoWay, propertyChanged: VolumeBushelsCapacityPropertyChanged);

    public static readonly BindableProperty GaugeColorProperty =
        BindableProperty.Create(nameof(GaugeColor), typeof(Color), typeof(LabelledGaugeControl), Colors.DodgerBlue,
            defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty GaugeTrackColorProperty =
        BindableProperty.Create(nameof(GaugeTrackColor), typeof(Color), typeof(LabelledGaugeControl), Colors.LightGrey,
            defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty LabelledProperty =
        BindableProperty.Create(nameof(Labelled), typeof(bool), typeof(LabelledGaugeControl), false,
            defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty LabelProperty =
        BindableProperty.Create(nameof(Label), typeof(string), typeof(LabelledGaugeControl), string.Empty,
            defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// None means "use the unit type from UnitSettings".
    /// </summary>
    public static readonly BindableProperty UnitTypeProperty =
        BindableProperty.Create(nameof(UnitType), typeof(UnitType), typeof(LabelledGaugeControl),
            null,
            BindingMode.TwoWay, propertyChanged: UnitTypePropertyChanged);

    /// <summary>
    /// Its changed callback moves the product-unit subscription from the old settings object to the
    /// new one before refreshing.
    /// </summary>
    public static readonly BindableProperty UnitSettingsProperty =
        BindableProperty.Create(nameof(UnitSettings), typeof(IUnitSettings), typeof(LabelledGaugeControl),
            null,
            BindingMode.TwoWay, propertyChanged: UnitSettingsPropertyChanged);

    public static readonly BindableProperty AccumulatedWeightColumnProperty =
        BindableProperty.Create(nameof(AccumulatedWeightColumn), typeof(int), typeof(LabelledGaugeControl), 1,
            BindingMode.TwoWay, propertyChanged: AccumulatedWeightColumnPropertyChanged);

    public static readonly BindableProperty ApplyRoundingProperty =
        BindableProperty.Create(nameof(ApplyRounding), typeof(bool), typeof(LabelledGaugeControl), false,
            BindingMode.TwoWay, propertyChanged: ApplyRoundingPropertyChanged);
    
    public static readonly BindableProperty BarColorProperty =
        BindableProperty.Create(nameof(BarColor), typeof(Color), typeof(LabelledGaugeControl), null,
            BindingMode.TwoWay);

    public static readonly BindableProperty CurrentUnitTypeProperty =
        BindableProperty.Create(nameof(CurrentUnitType), typeof(UnitType), typeof(LabelledGaugeControl),
            UnitType.Weight, defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// This is the same delegate instance that was subscribed to the current settings. It is kept
    /// so that instance can be unsubscribed later, since a newly created lambda would not match it.
    /// </summary>
    private EventHandler<string> _unitChangeHandler;

    public LabelledGaugeControl()
    {
        // InitializeComponent builds the XAML tree and fills the named ProgressLabel and
        // XProgressBar fields, so it must run before they are touched below.
        InitializeComponent();

        InitializeLabelValues();
    }

    private void InitializeLabelValues()
    {
        // This is the placeholder text shown with no unit until a refresh runs with settings
        // present.
        ProgressLabel.Text = "0/0";
        Progress = 0.0;
        Maximum = 0.0;
        XProgressBar.Progress = 0.0;
    }

    public double Progress
    {
        get => (double)GetValue(ProgressProperty);
        set => SetValue(ProgressProperty, value);
    }

    public double Maximum
    {
        get => (double)GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    public double WeightKg
    {
        get => (double)GetValue(WeightKgProperty);
        set => SetValue(WeightKgProperty, value);
    }

    public double WeightKgCapacity
    {
        get => (double)GetValue(WeightKgCapacityProperty);
        set => SetValue(WeightKgCapacityProperty, value);
    }

    public double VolumeBushels
    {
        get => (double)GetValue(VolumeBushelsProperty);
        set => SetValue(VolumeBushelsProperty, value);
    }

    public double VolumeBushelsCapacity
    {
        get => (double)GetValue(VolumeBushelsCapacityProperty);
        set => SetValue(VolumeBushelsCapacityProperty, value);
    }

    public Color GaugeColor
    {
        get => (Color)GetValue(GaugeColorProperty);
        set => SetValue(GaugeColorProperty, value);
    }

    public Color GaugeTrackColor
    {
        get => (Color)GetValue(GaugeTrackColorProperty);
        set => SetValue(GaugeTrackColorProperty, value);
    }

    public bool Labelled
    {
        get => (bool)GetValue(LabelledProperty);
        set => SetValue(LabelledProperty, value);
    }

    public string Label
    {
        get => (string)GetValue(LabelProperty);
        set => SetValue(LabelProperty, value);
    }

    public UnitType UnitType
    {
        get => (UnitType)GetValue(UnitTypeProperty);
        set => SetValue(UnitTypeProperty, value);
    }

    public IUnitSettings UnitSettings
    {
        get => (IUnitSettings)GetValue(UnitSettingsProperty);
        set => SetValue(UnitSettingsProperty, value);
    }

    public int AccumulatedWeightColumn
    {
        get => (int)GetValue(AccumulatedWeightColumnProperty);
        set => SetValue(AccumulatedWeightColumnProperty, value);
    }

    public bool ApplyRounding
    {
        get => (bool)GetValue(ApplyRoundingProperty);
        set => SetValue(ApplyRoundingProperty, value);
    }

    private static void AccumulatedWeightColumnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((LabelledGaugeControl)bindable).AccumulatedWeightColumn = (int)newValue;
    }

    /// <summary>
    /// The old and new values are ignored because UpdateValueLabels reads every input straight from
    /// the control.
    /// </summary>
    private static void WeightKgPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabels((LabelledGaugeControl)bindable);
    }
    private static void WeightKgCapacityPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabels((LabelledGaugeControl)bindable);
    }
    private static void VolumeBushelsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabels((LabelledGaugeControl)bindable);
    }
    private static void VolumeBushelsCapacityPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabels((LabelledGaugeControl)bindable);
    }

    private static void UnitTypePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabels((LabelledGaugeControl)bindable);
    }

    private static void ApplyRoundingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        UpdateValueLabels((LabelledGaugeControl)bindable);
    }

    private static void UnitSettingsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var label = (LabelledGaugeControl)bindable;
        // Detaching from the replaced settings stops that object from repainting this control
        // after it is no longer bound.
        if (oldValue is IUnitSettings oldUnitSettings)
        {
            oldUnitSettings.ProductUnitChanged -= label._unitChangeHandler;
        }

        if (newValue is IUnitSettings newUnitSettings)
        {
            // The stored handler is removed first so that a settings object that already carries
            // it does not end up with it twice.
            newUnitSettings.ProductUnitChanged -= label._unitChangeHandler;
            // The lambda ignores the sender and the string argument and simply repaints this
            // control.
            label._unitChangeHandler = (s, e) => UpdateValueLabels(label);
            newUnitSettings.ProductUnitChanged += label._unitChangeHandler;
        }

        // The refresh runs at once so the new settings' units appear without waiting for a value
        // change. It also runs when settings become null, where it returns early.
        UpdateValueLabels(label);
    }

    private static void UpdateValueLabels(LabelledGaugeControl labelledGauge)
    {
        var unitType = labelledGauge.UnitType;
        var settings = labelledGauge.UnitSettings;
        var applyRounding = labelledGauge.ApplyRounding;

        // No conversion is possible without settings, so the bar, text and Label keep whatever
        // they showed before.
        if (settings == null)
        {
            return;
        }

        // None defers to the unit type chosen in the user's settings. An explicit Weight or
        // Volume overrides it for this gauge only.
        if (unitType == UnitType.None)
        {
            unitType = settings.UnitType;
        }

        if (labelledGauge.Labelled)
        {
            // Label gets the resolved enum name, after None has been swapped for the settings'
            // choice.
            labelledGauge.Label = unitType.ToString();
        }

        var unitDisplay = string.Empty;
        double valueProgress = 0;
        double valueCapacity = 0;

        // These zero strings are what remain if the resolved type matches neither case below. In
        // that case the text reads "0/0" with no unit, and the bar and Progress/Maximum are left
        // unchanged.
        string progress = String.Format("{0:#,##0}", valueProgress);
        string capacity = String.Format("{0:#,##0}", valueCapacity);

        switch (unitType)
        {
            case UnitType.Weight:
                var weightConverter = settings.WeightConverter;
                var weightUnit = settings.WeightUnit;
                var weightProgress = labelledGauge.WeightKg;
                var weightCapacity = labelledGauge.WeightKgCapacity;

                // The bar fraction is raw progress over raw capacity. For example, 2500 over 10000
                // gives 0.25. A zero capacity gives 0 instead of dividing, because a double
                // division by zero would yield Infinity or NaN.
                labelledGauge.Maximum = weightCapacity;
                labelledGauge.Progress = weightProgress;
                labelledGauge.XProgressBar.Progress = labelledGauge.Maximum == 0 ? 0 : labelledGauge.Progress / labelledGauge.Maximum;

                unitDisplay = $"{weightUnit}";
                // The weight converter is used as an IValueConverter with the target unit as its
                // parameter. Its result is cast straight to double, so it must return a boxed
                // double.
                valueProgress = (double)((IValueConverter)weightConverter).Convert(weightProgress, typeof(double), weightUnit, null!);
                valueCapacity = (double)((IValueConverter)weightConverter).Convert(weightCapacity, typeof(double), weightUnit, null!);

                if (applyRounding)
                {
                    // Only the progress value is rounded to the step resolution; the capacity is
                    // shown exactly as converted.
                    valueProgress = settings.RoundValueToStepResolution(valueProgress);
                }
                var isDecimalWeightUnit = weightUnit == WeightUnit.kg;
                // For kg, values keep three decimals with group separators in the current culture,
                // so 1234.5 becomes "1,234.500". Other weight units are rounded to whole numbers,
                // so 1234.56 becomes "1,235".
                progress = isDecimalWeightUnit ? String.Format("{0:#,##0.000}", valueProgress) : String.Format("{0:#,##0}", valueProgress);
                capacity = isDecimalWeightUnit ? String.Format("{0:#,##0.000}", valueCapacity) : String.Format("{0:#,##0}", valueCapacity);

                break;
            case UnitType.Volume:
                var volumeUnit = settings.VolumeUnit;
                var volumeProgress = labelledGauge.VolumeBushels;
                var volumeCapacity = labelledGauge.VolumeBushelsCapacity;

                // The bar ratio uses the raw bushel values. Since the conversion to the display
                // unit comes afterwards, the displayed unit does not change the fill.
                labelledGauge.Progress = volumeProgress;
                labelledGauge.Maximum = volumeCapacity;
                labelledGauge.XProgressBar.Progress = labelledGauge.Maximum == 0 ? 0 : labelledGauge.Progress / labelledGauge.Maximum;

                unitDisplay = $"{volumeUnit}";
                // Volume conversion goes through the static UnitManager rather than a converter
                // taken from the settings object, unlike the weight branch.
                valueProgress = UnitManager.ConvertBuToSelectedVolume(volumeProgress);
                valueCapacity = UnitManager.ConvertBuToSelectedVolume(volumeCapacity);
                if (applyRounding)
                {
                    valueProgress = settings.RoundValueToStepResolution(valueProgress);
                }
                // m3 gets three decimals in the same way as kg above, and any other volume unit is
                // shown as a whole number.
                var isDecimalVolumeUnit = volumeUnit == VolumeUnit.m3;
                progress = isDecimalVolumeUnit ? String.Format("{0:#,##0.000}", valueProgress) : String.Format("{0:#,##0}", valueProgress);
                capacity = isDecimalVolumeUnit ? String.Format("{0:#,##0.000}", valueCapacity) : String.Format("{0:#,##0}", valueCapacity);

                break;
        }
        // The space is added only when a unit name exists, giving text like "1,234.500/5,000.000
        // kg".
        var unitText = string.IsNullOrEmpty(unitDisplay) ? string.Empty : " " + unitDisplay;
        labelledGauge.ProgressLabel.Text = progress + "/" + capacity + unitText;
    }

    public Color BarColor
    {
        get => (Color)GetValue(BarColorProperty);
        set => SetValue(BarColorProperty, value);
    }

    public UnitType CurrentUnitType
    {
        get => (UnitType)GetValue(CurrentUnitTypeProperty);
        set => SetValue(CurrentUnitTypeProperty, value);
    }
}
