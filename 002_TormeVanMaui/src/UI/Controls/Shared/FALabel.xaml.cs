/*
 * Declares a XAML-backed content view that exposes two bindable properties, a string ImageSource
 * and a TextColor, each stored through the bindable property system with one-way default binding
 * and no change callbacks.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Color = Microsoft.Maui.Graphics.Color;
using ContentView = Microsoft.Maui.Controls.ContentView;

namespace TormeVan.Maui.UI.Controls.Shared;

public partial class FALabel : ContentView
{
    
    /// <summary>
    /// InitializeComponent builds the view's XAML-defined content, so it has to run before that
    /// content exists.
    /// </summary>
    public FALabel() 
        => InitializeComponent();

    /// <summary>
    /// The registered name matches the CLR property, which XAML and bindings rely on to resolve
    /// "ImageSource".
    /// </summary>
    public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
        propertyName: "ImageSource",
        returnType: typeof(string),
        declaringType: typeof(FALabel),
        coerceValue: null,
        defaultValueCreator: null,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: null,
        validateValue: null,
        propertyChanging: null);

    public string ImageSource
    {
        // No default value is given, so this returns null until something sets it.
        get => (string)GetValue(ImageSourceProperty);
        set => SetValue(ImageSourceProperty, value);
    }

    /// <summary>
    /// Without coercion or validation, any Color, null included, is stored as given.
    /// </summary>
    public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
        propertyName: "TextColor",
        returnType: typeof(Color),
        declaringType: typeof(FALabel),
        coerceValue: null,
        defaultValueCreator: null,
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: null,
        validateValue: null,
        propertyChanging: null);

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }
}
