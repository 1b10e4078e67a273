/*
 * Wraps a Switch between two labels and keeps its state in the two-way IsToggled property. A bound
 * value moves the switch, and a user flip moves the bound value. ToggleCommand runs only for flips
 * made on the switch itself.
 */
using System.Windows.Input;

namespace TormeVan.Maui.UI.Controls.Shared;

/// <summary>
/// A switch between two labels: the left one names the off state, the right one the on state.
/// </summary>
public class LabelledToggleSwitch : ContentView
{
    /// <summary>
    /// Pushes each new value into the inner switch. That raises Toggled, which the handler below
    /// ignores because IsToggled already equals the switch's value.
    /// </summary>
    public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(LabelledToggleSwitch), false, BindingMode.TwoWay,
        propertyChanged: (bindable, _, newValue) => ((LabelledToggleSwitch)bindable)._switch.IsToggled = (bool)newValue);
    public static readonly BindableProperty LeftLabelTextProperty = BindableProperty.Create(nameof(LeftLabelText), typeof(string), typeof(LabelledToggleSwitch), string.Empty,
        propertyChanged: (bindable, _, newValue) => ((LabelledToggleSwitch)bindable)._left.Text = (string)newValue);
    public static readonly BindableProperty RightLabelTextProperty = BindableProperty.Create(nameof(RightLabelText), typeof(string), typeof(LabelledToggleSwitch), string.Empty,
        propertyChanged: (bindable, _, newValue) => ((LabelledToggleSwitch)bindable)._right.Text = (string)newValue);
    public static readonly BindableProperty ToggleCommandProperty = BindableProperty.Create(nameof(ToggleCommand), typeof(ICommand), typeof(LabelledToggleSwitch));

    private readonly Label _left = new() { VerticalOptions = LayoutOptions.Center };
    private readonly Switch _switch = new();
    private readonly Label _right = new() { VerticalOptions = LayoutOptions.Center };

    public LabelledToggleSwitch()
    {
        // A user flip arrives with e.Value different from IsToggled. Setting IsToggled first
        // updates any two-way source before the command runs. Writing it back to the switch
        // changes nothing, so no second Toggled follows.
        _switch.Toggled += (_, e) =>
        {
            // Only a flip by the user (not a bound value arriving) runs the command, after the new state is set.
            if (IsToggled == e.Value)
                return;
            IsToggled = e.Value;
            // The command gets a null parameter for both CanExecute and Execute, and an unset
            // command is skipped.
            if (ToggleCommand?.CanExecute(null) == true)
                ToggleCommand.Execute(null);
        };
        Content = new HorizontalStackLayout { Spacing = 8, Children = { _left, _switch, _right } };
    }

    public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
    public string LeftLabelText { get => (string)GetValue(LeftLabelTextProperty); set => SetValue(LeftLabelTextProperty, value); }
    public string RightLabelText { get => (string)GetValue(RightLabelTextProperty); set => SetValue(RightLabelTextProperty, value); }
    public ICommand ToggleCommand { get => (ICommand)GetValue(ToggleCommandProperty); set => SetValue(ToggleCommandProperty, value); }
}
