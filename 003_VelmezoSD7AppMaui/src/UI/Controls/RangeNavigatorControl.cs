/*
 * Three buttons are stacked vertically, each taking its command from one of the control's bindable
 * properties; the middle one also shows Value as its text. The buttons bind by property name to
 * the control itself, so commands set or bound later still reach them.
 */
using System.Windows.Input;

namespace Velmezo.SD7.App.Maui.UI.Controls;

/// <summary>
/// An up button, the value (pressing it runs ValuePressedCommand) and a down button, stacked.
/// </summary>
public class RangeNavigatorControl : VerticalStackLayout
{
    public static readonly BindableProperty UpCommandProperty = BindableProperty.Create(nameof(UpCommand), typeof(ICommand), typeof(RangeNavigatorControl));
    public static readonly BindableProperty DownCommandProperty = BindableProperty.Create(nameof(DownCommand), typeof(ICommand), typeof(RangeNavigatorControl));
    public static readonly BindableProperty ValuePressedCommandProperty = BindableProperty.Create(nameof(ValuePressedCommand), typeof(ICommand), typeof(RangeNavigatorControl));
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(RangeNavigatorControl));

    public RangeNavigatorControl()
    {
        Spacing = 5;
        Children.Add(CommandButton("▲", UpCommandProperty));
        // The text starts null and then comes from the binding to Value, so a null Value leaves
        // the button blank.
        var value = CommandButton(null, ValuePressedCommandProperty);
        value.SetBinding(Button.TextProperty, new Binding(nameof(Value), source: this));
        Children.Add(value);
        Children.Add(CommandButton("▼", DownCommandProperty));
    }

    public ICommand UpCommand { get => (ICommand)GetValue(UpCommandProperty); set => SetValue(UpCommandProperty, value); }
    public ICommand DownCommand { get => (ICommand)GetValue(DownCommandProperty); set => SetValue(DownCommandProperty, value); }
    public ICommand ValuePressedCommand { get => (ICommand)GetValue(ValuePressedCommandProperty); set => SetValue(ValuePressedCommandProperty, value); }
    public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

    /// <summary>
    /// The command binding uses the property's name as its path with this control as source. A null
    /// command leaves the button doing nothing when pressed.
    /// </summary>
    private Button CommandButton(string text, BindableProperty command)
    {
        var button = new Button { Text = text };
        button.SetBinding(Button.CommandProperty, new Binding(command.PropertyName, source: this));
        return button;
    }
}
