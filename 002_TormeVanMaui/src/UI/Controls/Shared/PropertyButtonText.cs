/*
 * A button showing a name over a text, whose press runs ButtonCommand and whose enabled state and
 * background follow bindable properties. PropertyButtonWithDensity derives from it and writes
 * Text, which flows through the same redraw.
 */
using System.Windows.Input;

namespace TormeVan.Maui.UI.Controls.Shared;

/// <summary>
/// A form's property button: the property's name over its text; pressing it runs its command (to edit the value) while editing is enabled.
/// </summary>
public class PropertyButtonText : ContentView
{
    public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(PropertyButtonText), string.Empty, propertyChanged: (b, o, n) => ((PropertyButtonText)b).UpdateText());
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(PropertyButtonText), string.Empty, propertyChanged: (b, o, n) => ((PropertyButtonText)b).UpdateText());
    /// <summary>
    /// The command is handed straight to the inner button, which runs it when pressed.
    /// </summary>
    public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create(nameof(ButtonCommand), typeof(ICommand), typeof(PropertyButtonText), null, propertyChanged: (b, o, n) => ((PropertyButtonText)b)._button.Command = (ICommand)n);
    /// <summary>
    /// Callbacks fire only on a change, so the default true never reaches the button. It stays
    /// enabled, as a new Button is, until IsEditingEnabled is set to false.
    /// </summary>
    public static readonly BindableProperty IsEditingEnabledProperty = BindableProperty.Create(nameof(IsEditingEnabled), typeof(bool), typeof(PropertyButtonText), true, propertyChanged: (b, o, n) => ((PropertyButtonText)b)._button.IsEnabled = (bool)n);
    /// <summary>
    /// The default LightGray matches the colour given to the button below, so the unbound look and
    /// the default value agree.
    /// </summary>
    public static readonly BindableProperty BackgroundColorValueProperty = BindableProperty.Create(nameof(BackgroundColorValue), typeof(Color), typeof(PropertyButtonText), Colors.LightGray, propertyChanged: (b, o, n) => ((PropertyButtonText)b)._button.BackgroundColor = (Color)n);

    private readonly Button _button = new() { BackgroundColor = Colors.LightGray, TextColor = Colors.Black };

    public PropertyButtonText()
    {
        Content = _button;
    }

    public string Name { get => (string)GetValue(NameProperty); set => SetValue(NameProperty, value); }
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public ICommand ButtonCommand { get => (ICommand)GetValue(ButtonCommandProperty); set => SetValue(ButtonCommandProperty, value); }
    public bool IsEditingEnabled { get => (bool)GetValue(IsEditingEnabledProperty); set => SetValue(IsEditingEnabledProperty, value); }
    public Color BackgroundColorValue { get => (Color)GetValue(BackgroundColorValueProperty); set => SetValue(BackgroundColorValueProperty, value); }

    /// <summary>
    /// Name "Crop" and Text "Wheat" give "Crop\nWheat" on two lines.
    /// </summary>
    private void UpdateText() => _button.Text = $"{Name}\n{Text}";
}
