/*
 * A calibration control whose up and down buttons change a bound CalibrationValue by StepAmount.
 * Each result is passed through Clamp with bounds 0 and 100. The other bindable properties carry
 * the title, unit settings, the current and live readings, a set command and a live-visibility
 * flag. CalibrationValue binds two-way, so each step is written back to its source.
 */
namespace Velmezo.SyvofenApp.Maui.Features.Calibration.Controls;

using System.Windows.Input;
using TormeVan.Common;
using TormeVan.Common.Extensions;

public partial class CalibrationSliderSpeedControl
{
    public CalibrationSliderSpeedControl()
    {
        // This has to run before the button commands are assigned, since it creates XStepUpButton
        // and XStepDownButton from the markup.
        InitializeComponent();

        // StepAmount is read on every tap, not once here, so a later bound change takes effect at
        // once; for example, 40 plus a step of 5 gives 45.
        XStepUpButton.ButtonCommand = new Command(() =>
        {
            CalibrationValue = (CalibrationValue + StepAmount).Clamp(0, 100);
        });

        // Near the lower end, 3 minus a step of 5 gives -2, which is then passed to Clamp with
        // lower bound 0.
        XStepDownButton.ButtonCommand = new Command(() =>
        {
            CalibrationValue = (CalibrationValue - StepAmount).Clamp(0, 100);
        });
    }

    public static readonly BindableProperty UnitSettingsProperty =
        BindableProperty.Create(nameof(UnitSettings), typeof(IUnitSettings), typeof(CalibrationSliderControl), null, BindingMode.OneWay);

    public IUnitSettings? UnitSettings
    {
        get => (IUnitSettings?)GetValue(UnitSettingsProperty);
        set => SetValue(UnitSettingsProperty, value);
    }

    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(CalibrationSliderControl), null, BindingMode.OneWay);

    public string? Title
    {
        get => (string?)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>
    /// Two-way binding is what carries the button-driven changes back to the bound source.
    /// </summary>
    public static readonly BindableProperty CalibrationValueProperty =
        BindableProperty.Create(nameof(CalibrationValue), typeof(double), typeof(CalibrationSliderControl), null, BindingMode.TwoWay);

    public double CalibrationValue
    {
        get => (double)GetValue(CalibrationValueProperty);
        set => SetValue(CalibrationValueProperty, value);
    }

    public static readonly BindableProperty CurrentParameterReadingProperty =
        BindableProperty.Create(nameof(CurrentParameterReading), typeof(double), typeof(CalibrationSliderControl), null, BindingMode.OneWay);

    public double CurrentParameterReading
    {
        get => (double)GetValue(CurrentParameterReadingProperty);
        set => SetValue(CurrentParameterReadingProperty, value);
    }

    /// <summary>
    /// Neither step handler invokes this command; stepping changes only CalibrationValue.
    /// </summary>
    public static readonly BindableProperty SetCommandProperty =
        BindableProperty.Create(nameof(SetCommand), typeof(ICommand), typeof(CalibrationSliderControl), null, BindingMode.OneWay);

    public ICommand SetCommand
    {
        get => (ICommand)GetValue(SetCommandProperty);
        set => SetValue(SetCommandProperty, value);
    }

    public static readonly BindableProperty StepAmountProperty =
        BindableProperty.Create(nameof(StepAmount), typeof(double), typeof(CalibrationSliderControl), null, BindingMode.OneWay);

    public double StepAmount
    {
        get => (double)GetValue(StepAmountProperty);
        set => SetValue(StepAmountProperty, value);
    }

    /// <summary>
    /// Defaults to false, so the live reading starts out flagged as not visible.
    /// </summary>
    public static readonly BindableProperty IsLiveVisibleProperty =
        BindableProperty.Create(nameof(IsLiveVisible), typeof(bool), typeof(CalibrationSliderControl), false, BindingMode.OneWay);

    public bool IsLiveVisible
    {
        get => (bool)GetValue(IsLiveVisibleProperty);
        set => SetValue(IsLiveVisibleProperty, value);
    }

    /// <summary>
    /// Defaults to 0 until a live reading is bound.
    /// </summary>
    public static readonly BindableProperty LiveParameterReadingProperty =
        BindableProperty.Create(nameof(LiveParameterReading), typeof(double), typeof(CalibrationSliderControl), 0d, BindingMode.OneWay);

    public double LiveParameterReading
    {
        get => (double)GetValue(LiveParameterReadingProperty);
        set => SetValue(LiveParameterReadingProperty, value);
    }
}
