/*
 * A single full-width button whose text is the icon string followed by the title, both drawn in
 * the FontAwesomeSolid font family. The bound command is handed straight to the button.
 */
using System.Windows.Input;

namespace TormeVan.Maui.UI.Controls.Shared;

/// <summary>
/// A menu row: an icon and a title; pressing it runs its command.
/// </summary>
public class NavigationRow : ContentView
{
    public static readonly BindableProperty PressedCommandProperty = BindableProperty.Create(nameof(PressedCommand), typeof(ICommand), typeof(NavigationRow),
        propertyChanged: (bindable, _, newValue) => ((NavigationRow)bindable)._button.Command = (ICommand)newValue);
    public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(NavigationRow), string.Empty,
        propertyChanged: (bindable, _, _) => ((NavigationRow)bindable).UpdateText());
    public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(nameof(IconSource), typeof(string), typeof(NavigationRow), string.Empty,
        propertyChanged: (bindable, _, _) => ((NavigationRow)bindable).UpdateText());

    private readonly Button _button = new() { FontFamily = "FontAwesomeSolid", HorizontalOptions = LayoutOptions.Fill };

    public NavigationRow()
    {
        Content = _button;
    }

    public ICommand PressedCommand { get => (ICommand)GetValue(PressedCommandProperty); set => SetValue(PressedCommandProperty, value); }
    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    public string IconSource { get => (string)GetValue(IconSourceProperty); set => SetValue(IconSourceProperty, value); }

    /// <summary>
    /// Title and IconSource both land here. An empty or null icon leaves the title alone; otherwise
    /// one space separates them, so IconSource "X" and Title "Bins" give "X Bins".
    /// </summary>
    private void UpdateText() => _button.Text = string.IsNullOrEmpty(IconSource) ? Title : $"{IconSource} {Title}";
}
