/*
 * A MAUI view that shows details of a transfer: weight, density, unit settings, crop name, and
 * local date and time strings. Each value is a bindable property, so a parent page can bind to it
 * or set it directly. Each CLR property reads and writes the same bindable store, so both routes
 * see one value. The view's layout comes from its XAML, which InitializeComponent loads.
 */
using TormeVan.Common;

namespace Velmezo.SyvofenApp.Maui.Features.BinOperations.Controls;

public partial class TransferDetailsControl : ContentView
{
    /// <summary>
    /// The default of double is 0.0, so Weight reads 0 until it is bound or set, and Density
    /// behaves the same.
    /// </summary>
    public static readonly BindableProperty WeightProperty = BindableProperty.Create(nameof(Weight), typeof(double), typeof(TransferDetailsControl), default);

    public static readonly BindableProperty DensityProperty = BindableProperty.Create(nameof(Density), typeof(double), typeof(TransferDetailsControl), default);

    /// <summary>
    /// UnitSettings is a reference type, so it starts as null until a value arrives.
    /// </summary>
    public static readonly BindableProperty UnitSettingsProperty = BindableProperty.Create(nameof(UnitSettings), typeof(UnitSettings), typeof(TransferDetailsControl), default);

    /// <summary>
    /// Unlike the date and time strings, which start as null, CropName starts as the literal
    /// "Default".
    /// </summary>
    public static readonly BindableProperty CropNameProperty = BindableProperty.Create(nameof(CropName), typeof(string), typeof(TransferDetailsControl), "Default");

    public static readonly BindableProperty LocalDateStringProperty = BindableProperty.Create(nameof(LocalDateString), typeof(string), typeof(TransferDetailsControl), default);

    public static readonly BindableProperty LocalTimeStringProperty = BindableProperty.Create(nameof(LocalTimeString), typeof(string), typeof(TransferDetailsControl), default);

    public TransferDetailsControl()
	{
		// This loads the XAML elements before any property value is shown.
		InitializeComponent();
		
	}

    public double Weight
    {
        // Reading through GetValue returns whatever a binding or SetValue last stored.
        get => (double)GetValue(WeightProperty);
        set => SetValue(WeightProperty, value);
    }
    public double Density
    {
        get => (double)GetValue(DensityProperty);
        set => SetValue(DensityProperty, value);
    }
    public UnitSettings UnitSettings
    {
        get => (UnitSettings)GetValue(UnitSettingsProperty);
        set => SetValue(UnitSettingsProperty, value);
    }
    public string CropName
    {
        get => (string)GetValue(CropNameProperty);
        set => SetValue(CropNameProperty, value);
    }
    public string LocalDateString
    {
        get => (string)GetValue(LocalDateStringProperty); 
        set => SetValue(LocalDateStringProperty, value);
    }
    public string LocalTimeString
    {
        get => (string)GetValue(LocalTimeStringProperty);
        set => SetValue(LocalTimeStringProperty, value);
    }
}
