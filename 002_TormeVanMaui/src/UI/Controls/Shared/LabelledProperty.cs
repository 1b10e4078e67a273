/*
 * Shows two bindable strings in one centred black label, the name on the first line and the text
 * on the second, and rebuilds it whenever either changes.
 */
namespace TormeVan.Maui.UI.Controls.Shared;

/// <summary>
/// A form's read-only property: the property's name over its text.
/// </summary>
public class LabelledProperty : ContentView
{
    public static readonly BindableProperty NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(LabelledProperty), string.Empty, propertyChanged: (b, o, n) => ((LabelledProperty)b).UpdateText());
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(LabelledProperty), string.Empty, propertyChanged: (b, o, n) => ((LabelledProperty)b).UpdateText());

    private readonly Label _label = new() { HorizontalTextAlignment = TextAlignment.Center, TextColor = Colors.Black };

    public LabelledProperty()
    {
        Content = _label;
    }

    public string Name { get => (string)GetValue(NameProperty); set => SetValue(NameProperty, value); }
    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

    /// <summary>
    /// Runs only when Name or Text changes, so the label stays blank until one is set. Name "Bin"
    /// and Text "500" give "Bin\n500", and an unset Text still leaves the trailing line break.
    /// </summary>
    private void UpdateText() => _label.Text = $"{Name}\n{Text}";
}
