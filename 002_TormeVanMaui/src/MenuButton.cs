using System.Windows.Input;

namespace TormeVan.Maui;

/// <summary>
/// A button with a tap command and parameter beside its own command, and a command for a long press.
/// The tap parameter is also the parameter its own command gets.
/// </summary>
public class MenuButton : Button
{
    public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(MenuButton));
    public static readonly BindableProperty TapCommandParameterProperty = BindableProperty.Create(nameof(TapCommandParameter), typeof(object), typeof(MenuButton),
        propertyChanged: (bindable, _, newValue) => ((MenuButton)bindable).CommandParameter = newValue);
    public static readonly BindableProperty LongPressCommandProperty = BindableProperty.Create(nameof(LongPressCommand), typeof(ICommand), typeof(MenuButton));

    /// <summary>How long a press lasts before it counts as a long press.</summary>
    private static readonly TimeSpan LongPressTime = TimeSpan.FromMilliseconds(500);
    private DateTime _pressedAt;
    private bool _longPressed;

    public MenuButton()
    {
        Pressed += (_, _) => (_pressedAt, _longPressed) = (DateTime.UtcNow, false);
        Released += (_, _) =>
        {
            // A long press runs the long press command instead of the tap.
            _longPressed = DateTime.UtcNow - _pressedAt >= LongPressTime && LongPressCommand?.CanExecute(null) == true;
            if (_longPressed)
                LongPressCommand.Execute(null);
        };
        Clicked += (_, _) =>
        {
            if (!_longPressed && TapCommand?.CanExecute(TapCommandParameter) == true)
                TapCommand.Execute(TapCommandParameter);
        };
    }

    public ICommand TapCommand { get => (ICommand)GetValue(TapCommandProperty); set => SetValue(TapCommandProperty, value); }
    public object TapCommandParameter { get => GetValue(TapCommandParameterProperty); set => SetValue(TapCommandParameterProperty, value); }
    public ICommand LongPressCommand { get => (ICommand)GetValue(LongPressCommandProperty); set => SetValue(LongPressCommandProperty, value); }
}
