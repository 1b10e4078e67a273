/*
 * Packages a dashboard button whose caption, two corner label texts, command and colors arrive as
 * bindable properties. The view built by InitializeComponent reads these properties. Every
 * property defaults to two-way binding, so a value changed inside the view flows back to the bound
 * source. Toggling ButtonEnabled runs a change callback that switches the border stroke between
 * black and gray. The pressed background is not stored; it is derived from the current background
 * color on each read.
 */
using TormeVan.Common;

namespace TormeVan.Maui.Features.Dashboard.Controls;

using Microsoft.Maui.Controls;

public partial class TopBottomLeftLabelButton : ContentView
{
    public static readonly BindableProperty ButtonTextProperty =
        BindableProperty.Create(nameof(ButtonText),
            typeof(string),
            typeof(TopBottomLeftLabelButton),
            defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty TopLeftLabelTextProperty =
        BindableProperty.Create(nameof(TopLeftLabelText),
            typeof(string),
            typeof(TopBottomLeftLabelButton),
            defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty BottomLeftLabelTextProperty =
        BindableProperty.Create(nameof(BottomLeftLabelText),
            typeof(string),
            typeof(TopBottomLeftLabelButton),
            defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// Holds the command the view invokes; it is typed as the standard ICommand, so a view model
    /// can supply any command implementation.
    /// </summary>
    public static readonly BindableProperty ButtonCommandProperty =
        BindableProperty.Create(nameof(ButtonCommand), 
            typeof(System.Windows.Input.ICommand), 
            typeof(TopBottomLeftLabelButton),
            defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty BackgroundColorValueProperty =
        BindableProperty.Create(nameof(BackgroundColorValue), 
            typeof(Color), 
            typeof(TopBottomLeftLabelButton),
            defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// Gray matches the stroke the callback below picks for a disabled button. The callback runs
    /// only when ButtonEnabled actually changes, so the border stays gray until ButtonEnabled first
    /// becomes true.
    /// </summary>
    public static readonly BindableProperty BorderStrokeProperty =
        BindableProperty.Create(nameof(BorderStroke), 
            typeof(Color), 
            typeof(TopBottomLeftLabelButton), 
            MauiEColors.Gray,
            BindingMode.TwoWay);

    /// <summary>
    /// The positional arguments after the owner type are the default value, the binding mode, no
    /// validation callback, and then the property-changed callback.
    /// </summary>
    public static readonly BindableProperty ButtonEnabledProperty = 
        BindableProperty.Create(nameof(ButtonEnabled), 
            typeof(bool), 
            typeof(TopBottomLeftLabelButton), 
            null, 
            BindingMode.TwoWay, 
            null, 
            (bindable, value, newValue) =>
            {
                // The callback is declared as a static lambda and receives a plain BindableObject,
                // so this pattern match both checks the type and gives access to the control's
                // members.
                if (bindable is not TopBottomLeftLabelButton topLeftTextButton)
                {
                    return;
                }

                
                var isEnabled = (bool)newValue;

                // This goes through BorderStroke's setter, and so through SetValue, so anything
                // bound to BorderStroke sees the update. For example, true gives Black and false
                // gives Gray.
                topLeftTextButton.BorderStroke = isEnabled ? MauiEColors.Black : MauiEColors.Gray;
            });

    
    public TopBottomLeftLabelButton()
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

    public string? BottomLeftLabelText
    {
        get => (string?)GetValue(BottomLeftLabelTextProperty);
        set => SetValue(BottomLeftLabelTextProperty, value);
    }

    public System.Windows.Input.ICommand? ButtonCommand
    {
        get => (System.Windows.Input.ICommand?)GetValue(ButtonCommandProperty);
        set => SetValue(ButtonCommandProperty, value);
    }

    public Color BackgroundColorValue
    {
        get => (Color)GetValue(BackgroundColorValueProperty);
        set => SetValue(BackgroundColorValueProperty, value);
    }

    /// <summary>
    /// Recomputed from the current background on each read, with the alpha set to 0.5 rather than
    /// halved, so an alpha of 0.8 also becomes 0.5. As a plain property it raises no change
    /// notification when BackgroundColorValue changes.
    /// </summary>
    public Color BackgroundColorPressedValue => ((Color)GetValue(BackgroundColorValueProperty)).WithAlpha(.5F);
    
    public Color BorderStroke
    {
        get => (Color)GetValue(BorderStrokeProperty);
        set => SetValue(BorderStrokeProperty, value);
    }
    
    /// <summary>
    /// The shown code reacts to this value only by recoloring the border through the callback
    /// above.
    /// </summary>
    public bool ButtonEnabled
    {
        get => (bool)GetValue(ButtonEnabledProperty);
        set => SetValue(ButtonEnabledProperty, value);
    }
}
