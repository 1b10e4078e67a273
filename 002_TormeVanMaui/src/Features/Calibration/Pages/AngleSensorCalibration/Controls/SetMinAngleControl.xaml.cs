/*
 * A reusable MAUI view for setting a minimum angle, exposing bindable properties for a button
 * label and colors, up and down commands, an absolute angle reading, a set-minimum command and a
 * desired minimum angle. Only the label text and button color have change callbacks here; those
 * callbacks copy new values onto the named XAML elements JsButtonLabel and JSButton. The other
 * properties just hold values for bindings.
 */
using System.Windows.Input;
using TormeVan.Common;
using TormeVan.Core;

namespace TormeVan.Maui.Features.Calibration.Pages.AngleSensorCalibration.Controls;
public partial class SetMinAngleControl : ContentView
{
    public SetMinAngleControl()
    {
        // Must run before any property callback fires, since the callbacks write to elements that
        // this call creates.
        InitializeComponent();
    }
    /// <summary>
    /// A default value does not trigger the change callback, so the button label keeps its XAML
    /// text until a value is assigned.
    /// </summary>
    public static readonly BindableProperty JSLabelProperty =
        BindableProperty.Create(nameof(JSLabel), typeof(string), typeof(SetMinAngleControl), string.Empty,
            propertyChanged: JSLabelPropertyChanged);
    public string JSLabel
    {
        get => (string)GetValue(JSLabelProperty);
        set => SetValue(JSLabelProperty, value);
    }
    static void JSLabelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = bindable as SetMinAngleControl;
        control.JsButtonLabel.Text = (string)newValue;
    }

    /// <summary>
    /// The LighterGray default is not pushed to JSButton; only a later assignment recolors it.
    /// </summary>
    public static readonly BindableProperty JSColorProperty =
        BindableProperty.Create(nameof(JSColor), typeof(Color), typeof(SetMinAngleControl), MauiEColors.LighterGray,
            propertyChanged: JSColorPropertyChanged);
    public Color JSColor
    {
        get => (Color)GetValue(JSColorProperty);
        set => SetValue(JSColorProperty, value);
    }
    static void JSColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = bindable as SetMinAngleControl;
        control.JSButton.BackgroundColor = (Color)newValue;
    }

    /// <summary>
    /// Has no change callback, so a new color only reaches elements that bind to this property.
    /// </summary>
    public static readonly BindableProperty JSLabelColorProperty =
         BindableProperty.Create(nameof(JSLabelColor), typeof(Color), typeof(SetMinAngleControl), MauiEColors.LightGray);
    public Color JSLabelColor
    {
        get => (Color)GetValue(JSLabelColorProperty);
        set => SetValue(JSLabelColorProperty, value);
    }

    /// <summary>
    /// Has no default, so the command is null until a binding or caller supplies one; the same
    /// holds for JSUpCommand and SetMinCommand.
    /// </summary>
    public static readonly BindableProperty JSDownCommandProperty =
        BindableProperty.Create(nameof(JSDownCommand), typeof(ICommand), typeof(SetMinAngleControl));
    public ICommand JSDownCommand
    {
        get => (ICommand)GetValue(JSDownCommandProperty);
        set => SetValue(JSDownCommandProperty, value);
    }

    public static readonly BindableProperty JSUpCommandProperty =
        BindableProperty.Create(nameof(JSUpCommand), typeof(ICommand), typeof(SetMinAngleControl));
    public ICommand JSUpCommand
    {
        get => (ICommand)GetValue(JSUpCommandProperty);
        set => SetValue(JSUpCommandProperty, value);
    }


    /// <summary>
    /// Defaults to 0 when unset, as does DesiredMinAngle.
    /// </summary>
    public static readonly BindableProperty AbsoluteAngleProperty =
        BindableProperty.Create(nameof(AbsoluteAngle), typeof(double), typeof(SetMinAngleControl));
    public double AbsoluteAngle
    {
        get => (double)GetValue(AbsoluteAngleProperty);
        set => SetValue(AbsoluteAngleProperty, value);
    }

    public static readonly BindableProperty SetMinCommandProperty =
        BindableProperty.Create(nameof(SetMinCommand), typeof(ICommand), typeof(SetMinAngleControl));
    public ICommand SetMinCommand
    {
        get => (ICommand)GetValue(SetMinCommandProperty);
        set => SetValue(SetMinCommandProperty, value);
    }

    public static readonly BindableProperty DesiredMinAngleProperty =
        BindableProperty.Create(nameof(DesiredMinAngle), typeof(double), typeof(SetMinAngleControl));
    public double DesiredMinAngle
    {
        get => (double)GetValue(DesiredMinAngleProperty);
        set => SetValue(DesiredMinAngleProperty, value);
    }
}
