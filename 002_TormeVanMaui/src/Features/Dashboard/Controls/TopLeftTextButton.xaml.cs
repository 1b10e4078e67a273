/*
 * Defines a simpler dashboard button than TopBottomLeftLabelButton: it has a caption, one top-left
 * label, a command and a background color, but no bottom label, border stroke or enabled handling.
 * Each of these is a two-way bindable property read by the view built in InitializeComponent. The
 * pressed color is derived from the background in the same way as in TopBottomLeftLabelButton.
 */
using System.Windows.Input;

namespace TormeVan.Maui.Features.Dashboard.Controls;

using Microsoft.Maui.Controls;

public partial class TopLeftTextButton : ContentView
{
    /// <summary>
    /// Defaults to two-way binding, like the other properties here, so a value changed inside the
    /// view is written back to the bound source.
    /// </summary>
    public static readonly BindableProperty ButtonTextProperty =
        BindableProperty.Create(nameof(ButtonText),
            typeof(string),
            typeof(TopLeftTextButton),
            defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty TopLeftLabelTextProperty =
        BindableProperty.Create(nameof(TopLeftLabelText),
            typeof(string),
            typeof(TopLeftTextButton),
            defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// Holds the command the view invokes; it is typed as the standard ICommand.
    /// </summary>
    public static readonly BindableProperty ButtonCommandProperty =
        BindableProperty.Create(nameof(ButtonCommand), 
            typeof(ICommand), 
            typeof(TopLeftTextButton),
            defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty BackgroundColorValueProperty =
        BindableProperty.Create(nameof(BackgroundColorValue), 
            typeof(Color), 
            typeof(TopLeftTextButton),
            defaultBindingMode: BindingMode.TwoWay);

    public TopLeftTextButton()
    {
        InitializeComponent();
    }

    public string? ButtonText
    {
        get => (string?)GetValue(ButtonTextProperty);
        set => SetValue(ButtonTextProperty, value);
    }

    public string? TopLeftLabelText
    {
        get => (string?)GetValue(TopLeftLabelTextProperty);
        set => SetValue(TopLeftLabelTextProperty, value);
    }

    public ICommand? ButtonCommand
    {
        get => (ICommand?)GetValue(ButtonCommandProperty);
        set => SetValue(ButtonCommandProperty, value);
    }

    public Color BackgroundColorValue
    {
        get => (Color)GetValue(BackgroundColorValueProperty);
        set => SetValue(BackgroundColorValueProperty, value);
    }

    /// <summary>
    /// This is a copy of BackgroundColorValue with its alpha set to 0.5, computed each time it is
    /// read. A fully opaque color and one with alpha 0.8 both come out at 0.5, and no change
    /// notification is raised for this property.
    /// </summary>
    public Color BackgroundColorPressedValue => ((Color)GetValue(BackgroundColorValueProperty)).WithAlpha(.5F);
}
