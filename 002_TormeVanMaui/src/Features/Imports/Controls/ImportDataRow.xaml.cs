/*
 * A reusable row view that exposes a background color and three nullable text values (client,
 * farm, field) as bindable properties, so each can be set from XAML, bindings or styles. Each
 * wrapper property just reads and writes its backing BindableProperty through GetValue and
 * SetValue.
 */
using TormeVan.Common;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TormeVan.Maui.Features.Imports.Controls;

public partial class ImportDataRow : ContentView
{
    public ImportDataRow()
    {
        // Builds the layout declared in the matching XAML file, so it must run before the view's
        // named elements are used.
        InitializeComponent();
    }

    /// <summary>
    /// Rows that never set this color fall back to MauiEColors.White.
    /// </summary>
    public static readonly BindableProperty RowBackgroundColorProperty = BindableProperty.Create(nameof(RowBackgroundColor), typeof(Color), typeof(ImportDataRow), MauiEColors.White);
    public Color RowBackgroundColor
    {
        get => (Color)GetValue(RowBackgroundColorProperty);
        set => SetValue(RowBackgroundColorProperty, value);
    }

    /// <summary>
    /// The default is null, which is why the getter returns a nullable string; Farm and Field
    /// follow the same pattern.
    /// </summary>
    public static readonly BindableProperty ClientProperty = BindableProperty.Create(nameof(Client), typeof(string), typeof(ImportDataRow), null);
    public string? Client
    {
        get => (string?)GetValue(ClientProperty);
        set => SetValue(ClientProperty, value);
    }

    public static readonly BindableProperty FarmProperty = BindableProperty.Create(nameof(Farm), typeof(string), typeof(ImportDataRow), null);
    public string? Farm
    {
        get => (string?)GetValue(FarmProperty);
        set => SetValue(FarmProperty, value);
    }

    public static readonly BindableProperty FieldProperty = BindableProperty.Create(nameof(Field), typeof(string), typeof(ImportDataRow), null);
    public string? Field
    {
        get => (string?)GetValue(FieldProperty);
        set => SetValue(FieldProperty, value);
    }
}
