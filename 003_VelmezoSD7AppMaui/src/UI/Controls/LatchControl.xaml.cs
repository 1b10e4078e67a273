/*
 * A Grid-based control that exposes bindable properties for a title, two boolean parameters and
 * three commands, so that a page can bind them in XAML. Only Title is pushed into the UI here: its
 * change callback writes the new string into the TitleLabel element. The command and parameter
 * values are only stored as bindable-property values for bindings to read.
 */
using System.Windows.Input;

namespace Velmezo.SD7.App.Maui.UI.Controls;

public partial class LatchControl : Grid
{
    public static readonly BindableProperty TitleProperty =
        BindableProperty.Create(nameof(Title), typeof(string), typeof(LatchControl), string.Empty, BindingMode.OneWay, null, TitlePropertyChanged);

    /// <summary>
    /// Runs only when the value actually changes, so the string.Empty default never reaches the
    /// label. The cast assumes the property belongs to a LatchControl.
    /// </summary>
    private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var label = (bindable as LatchControl)!.TitleLabel;

        label.Text = (string)newValue;
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }


    /// <summary>
    /// One-way binding: a view model supplies the command, and the control never writes it back.
    /// </summary>
    public static readonly BindableProperty MaxDutyCycleCommandProperty = BindableProperty.Create(
        nameof(MaxDutyCycleCommand),
        typeof(ICommand),
        typeof(LatchControl),
        null,
        BindingMode.OneWay);
    public ICommand MaxDutyCycleCommand
    {
        get => (ICommand)GetValue(MaxDutyCycleCommandProperty);
        set => SetValue(MaxDutyCycleCommandProperty, value);
    }

    /// <summary>
    /// Two-way with a false default, so a value changed through this control flows back to the
    /// bound source.
    /// </summary>
    public static BindableProperty ManualControlParameterProperty = BindableProperty.Create(
        nameof(ManualControlParameter),
        typeof(bool),
        typeof(LatchControl),
        false,
        BindingMode.TwoWay);
    public bool ManualControlParameter
    {
        get => (bool)GetValue(ManualControlParameterProperty);
        set => SetValue(ManualControlParameterProperty, value);
    }

    public static readonly BindableProperty ManualControlCommandProperty = BindableProperty.Create(
        nameof(ManualControlCommand),
        typeof(ICommand),
        typeof(LatchControl),
        default(ICommand),
        BindingMode.OneWay);
    public ICommand ManualControlCommand
    {
        get => (ICommand)GetValue(ManualControlCommandProperty);
        set => SetValue(ManualControlCommandProperty, value);
    }

    /// <summary>
    /// Follows the same two-way boolean pattern as ManualControlParameter.
    /// </summary>
    public static BindableProperty OpenControlParameterProperty = BindableProperty.Create(
        nameof(OpenControlParameter),
        typeof(bool),
        typeof(LatchControl),
        false,
        BindingMode.TwoWay);
    public bool OpenControlParameter
    {
        get => (bool)GetValue(OpenControlParameterProperty);
        set => SetValue(OpenControlParameterProperty, value);
    }

    public static readonly BindableProperty OpenControlCommandProperty = BindableProperty.Create(
        nameof(OpenControlCommand),
        typeof(ICommand),
        typeof(LatchControl),
        default(ICommand),
        BindingMode.OneWay);
    public ICommand OpenControlCommand
    {
        get => (ICommand)GetValue(OpenControlCommandProperty);
        set => SetValue(OpenControlCommandProperty, value);
    }

    /// <summary>
    /// InitializeComponent creates the XAML-named TitleLabel that the Title change callback writes
    /// to.
    /// </summary>
    public LatchControl()
    {
        InitializeComponent();
    }
}
