/*
 * Wraps one inner button whose text is the glyph, optionally followed by a space and a caption,
 * drawn in the FontAwesomeSolid font. Most bindable properties copy their new value onto that
 * button in a change callback. The two text properties both rebuild the text through UpdateText,
 * so setting them in either order gives the same result. The view's only content is that button,
 * so taps reach the bound command through it.
 */
using System.Windows.Input;

namespace TormeVan.Maui.UI.Controls.Shared;

/// <summary>
/// A button that shows one Font Awesome glyph, with an optional text beside it.
/// </summary>
public class FontIconButton : ContentView
{
    /// <summary>
    /// Both the icon and the caption callbacks rebuild the whole text, since the text depends on
    /// both values.
    /// </summary>
    public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(nameof(IconSource), typeof(string), typeof(FontIconButton), string.Empty, propertyChanged: (b, o, n) => ((FontIconButton)b).UpdateText());
    public static readonly BindableProperty ButtonTextProperty = BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(FontIconButton), string.Empty, propertyChanged: (b, o, n) => ((FontIconButton)b).UpdateText());
    public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(FontIconButton), Colors.Black, propertyChanged: (b, o, n) => ((FontIconButton)b)._button.TextColor = (Color)n);
    /// <summary>
    /// The inner font size is 20 times the scale, so an IconScale of 1.5 gives 30. The callback
    /// does not run for the default of 1.0, which relies on the button starting at FontSize 20.
    /// </summary>
    public static readonly BindableProperty IconScaleProperty = BindableProperty.Create(nameof(IconScale), typeof(double), typeof(FontIconButton), 1.0, propertyChanged: (b, o, n) => ((FontIconButton)b)._button.FontSize = 20 * (double)n);
    public static readonly BindableProperty BackgroundColorValueProperty = BindableProperty.Create(nameof(BackgroundColorValue), typeof(Color), typeof(FontIconButton), Colors.Transparent, propertyChanged: (b, o, n) => ((FontIconButton)b)._button.BackgroundColor = (Color)n);
    public static readonly BindableProperty ButtonStyleProperty = BindableProperty.Create(nameof(ButtonStyle), typeof(Style), typeof(FontIconButton), null);
    public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create(nameof(ButtonCommand), typeof(ICommand), typeof(FontIconButton), null, propertyChanged: (b, o, n) => ((FontIconButton)b)._button.Command = (ICommand)n);
    /// <summary>
    /// The parameter is forwarded separately from the command, so the button passes whatever value
    /// was bound last to both Execute and CanExecute.
    /// </summary>
    public static readonly BindableProperty ButtonCommandParameterProperty = BindableProperty.Create(nameof(ButtonCommandParameter), typeof(object), typeof(FontIconButton), null, propertyChanged: (b, o, n) => ((FontIconButton)b)._button.CommandParameter = n);

    /// <summary>
    /// These initial values match the defaults of the colour and scale properties, because
    /// callbacks never run for defaults. If one side is changed without the other, they stay out of
    /// step until that property is set.
    /// </summary>
    private readonly Button _button = new() { FontFamily = "FontAwesomeSolid", FontSize = 20, BackgroundColor = Colors.Transparent, TextColor = Colors.Black };

    public FontIconButton()
    {
        Content = _button;
    }

    public string IconSource { get => (string)GetValue(IconSourceProperty); set => SetValue(IconSourceProperty, value); }
    public string ButtonText { get => (string)GetValue(ButtonTextProperty); set => SetValue(ButtonTextProperty, value); }
    public Color IconColor { get => (Color)GetValue(IconColorProperty); set => SetValue(IconColorProperty, value); }
    public double IconScale { get => (double)GetValue(IconScaleProperty); set => SetValue(IconScaleProperty, value); }
    public Color BackgroundColorValue { get => (Color)GetValue(BackgroundColorValueProperty); set => SetValue(BackgroundColorValueProperty, value); }
    public Style ButtonStyle { get => (Style)GetValue(ButtonStyleProperty); set => SetValue(ButtonStyleProperty, value); }
    public ICommand ButtonCommand { get => (ICommand)GetValue(ButtonCommandProperty); set => SetValue(ButtonCommandProperty, value); }
    public object ButtonCommandParameter { get => GetValue(ButtonCommandParameterProperty); set => SetValue(ButtonCommandParameterProperty, value); }

    /// <summary>
    /// Example: an icon G with the caption "Save" gives "G Save". A null or empty caption leaves
    /// the glyph alone with no trailing space. An empty icon with a caption gives the caption with
    /// a leading space.
    /// </summary>
    private void UpdateText() => _button.Text = string.IsNullOrEmpty(ButtonText) ? IconSource : $"{IconSource} {ButtonText}";
}
