/*
 * Code-behind for a control that exposes a true/false flag and a text string as bindable
 * properties, so a parent view can bind them; the constructor loads its markup through
 * InitializeComponent.
 */
namespace TormeVan.Maui.Features.Dashboard.Controls;

public partial class LimitExceededWarning
{
    /// <summary>
    /// No default value is given, so the flag starts as false.
    /// </summary>
    public static readonly BindableProperty DisplayWarningProperty =
                BindableProperty.Create(nameof(DisplayWarning), typeof(bool), typeof(LimitExceededWarning));

    /// <summary>
    /// This text starts as null until it is set or bound.
    /// </summary>
    public static readonly BindableProperty WarningTextProperty =
                BindableProperty.Create(nameof(WarningText), typeof(string), typeof(LimitExceededWarning));

    public LimitExceededWarning()
    {
        InitializeComponent();
    }

    /// <summary>
    /// These wrappers read and write the bindable store, so bindings and direct setters share one
    /// value.
    /// </summary>
    public bool DisplayWarning { get => (bool)GetValue(DisplayWarningProperty); set => SetValue(DisplayWarningProperty, value); }
    public string WarningText { get => (string)GetValue(WarningTextProperty); set => SetValue(WarningTextProperty, value); }
}
