/*
 * A reusable calibration view that exposes bindable properties for a title, a calibration value,
 * parameter readings, a set command and a step amount. Its constructor gives two step buttons
 * commands that raise or lower CalibrationValue by StepAmount. Because CalibrationValue binds
 * two-way by default, each step is written back to whatever source the page bound it to.
 */
using System.ComponentModel;
using System.Windows.Input;

using TormeVan.Common.Extensions;

namespace Velmezo.SyvofenApp.Maui.Features.Calibration.Controls;

public partial class CalibrationSliderControl : ContentView
{
    #region Bindable Properties

    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(CalibrationSliderControl), null);

    /// <summary>
    /// Two-way by default, so the button steps in the constructor also update the bound source, not
    /// just this view.
    /// </summary>
    public static readonly BindableProperty CalibrationValueProperty =
        BindableProperty.Create(nameof(CalibrationValue), typeof(double), typeof(CalibrationSliderControl), null, BindingMode.TwoWay);

    public static readonly BindableProperty CurrentParameterReadingProperty =
        BindableProperty.Create(nameof(CurrentParameterReading), typeof(double), typeof(CalibrationSliderControl), null, BindingMode.OneWay);

    public static readonly BindableProperty SetCommandProperty =
        BindableProperty.Create(nameof(SetCommand), typeof(ICommand), typeof(CalibrationSliderControl), null, BindingMode.OneWay);

    /// <summary>
    /// The amount one step button press adds to or subtracts from CalibrationValue.
    /// </summary>
    public static readonly BindableProperty StepAmountProperty =
        BindableProperty.Create(nameof(StepAmount), typeof(double), typeof(CalibrationSliderControl), null, BindingMode.OneWay);

    /// <summary>
    /// Defaults to false, unlike the other properties here, which default to null or 0.0.
    /// </summary>
    public static readonly BindableProperty IsLiveVisibleProperty =
        BindableProperty.Create(nameof(IsLiveVisible), typeof(bool), typeof(CalibrationSliderControl), false, BindingMode.OneWay);

    public static readonly BindableProperty LiveParameterReadingProperty =
        BindableProperty.Create(nameof(LiveParameterReading), typeof(double), typeof(CalibrationSliderControl), 0.0, BindingMode.OneWay);

    #endregion

    #region Public Properties

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public double CalibrationValue
    {
        get => (double)GetValue(CalibrationValueProperty);
        set => SetValue(CalibrationValueProperty, value);
    }

    public double CurrentParameterReading
    {
        get => (double)GetValue(CurrentParameterReadingProperty);
        set => SetValue(CurrentParameterReadingProperty, value);
    }

    public ICommand SetCommand
    {
        get => (ICommand)GetValue(SetCommandProperty);
        set => SetValue(SetCommandProperty, value);
    }

    public double StepAmount
    {
        get => (double)GetValue(StepAmountProperty);
        set => SetValue(StepAmountProperty, value);
    }

    public bool IsLiveVisible
    {
        get => (bool)GetValue(IsLiveVisibleProperty);
        set => SetValue(IsLiveVisibleProperty, value);
    }

    public double LiveParameterReading
    {
        get => (double)GetValue(LiveParameterReadingProperty);
        set => SetValue(LiveParameterReadingProperty, value);
    }
    #endregion

    public CalibrationSliderControl()
    {
        // Must run first because it creates the named XAML elements; setting their commands before
        // it would reach unassigned fields.
        InitializeComponent();
        XStepUpButton.ButtonCommand = new Command(
                execute: () =>
                {
                    // Reads the current bound value on every press, so it continues from any
                    // change made by the source; for example, 40 plus a step of 2.5 gives 42.5
                    // before Clamp with bounds 0 and 100.
                    CalibrationValue = (CalibrationValue + StepAmount).Clamp(0.0d, 100.0d);
                });
        XStepDownButton.ButtonCommand = new Command(
                execute: () =>
                {
                    // Mirrors the step-up command with the same bounds, so 40 minus 2.5 gives 37.5
                    // before Clamp.
                    CalibrationValue = (CalibrationValue - StepAmount).Clamp(0.0d, 100.0d);
                });
    }

}
