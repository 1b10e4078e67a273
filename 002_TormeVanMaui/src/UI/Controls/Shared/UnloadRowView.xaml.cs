/*
 * A reusable MAUI view that holds the details of one unload record as bindable properties, so that
 * a parent page or list item template can bind each value in. Each value is registered once as a
 * static BindableProperty and read back through a typed CLR wrapper that calls GetValue and
 * SetValue. None of the properties sets a default, a change callback or a validator, so any value
 * a binding supplies is stored as given.
 */
using TormeVan.Common;

namespace TormeVan.Maui.UI.Controls.Shared;

public partial class UnloadRowView : ContentView
{
    /// <summary>
    /// The name passed to Create must match the wrapper property's name, which nameof keeps in
    /// step. Binding mode is left at the default, and the string properties read as null until set.
    /// </summary>
    public static readonly BindableProperty CropNameProperty =
        BindableProperty.Create(nameof(CropName), typeof(string), typeof(UnloadRowView));

    public static readonly BindableProperty FieldNameProperty =
        BindableProperty.Create(nameof(FieldName), typeof(string), typeof(UnloadRowView));

    public static readonly BindableProperty BinNameProperty =
        BindableProperty.Create(nameof(BinName), typeof(string), typeof(UnloadRowView));

    public static readonly BindableProperty TruckNameProperty =
        BindableProperty.Create(nameof(TruckName), typeof(string), typeof(UnloadRowView));

    public static readonly BindableProperty StartDateTimeProperty =
        BindableProperty.Create(nameof(StartDateTime), typeof(string), typeof(UnloadRowView));

    public static readonly BindableProperty EndDateTimeProperty =
        BindableProperty.Create(nameof(EndDateTime), typeof(string), typeof(UnloadRowView));

    /// <summary>
    /// Weight is carried in both kilograms and bushels as separate values, and nothing here
    /// converts one into the other.
    /// </summary>
    public static readonly BindableProperty ValueKgProperty =
        BindableProperty.Create(nameof(ValueKg), typeof(double), typeof(UnloadRowView));

    public static readonly BindableProperty ValueBushelProperty =
        BindableProperty.Create(nameof(ValueBushel), typeof(double), typeof(UnloadRowView));

    /// <summary>
    /// The unit settings object is passed in through binding, and this class does not read it
    /// itself.
    /// </summary>
    public static readonly BindableProperty UnitSettingsProperty =
        BindableProperty.Create(nameof(UnitSettings), typeof(IUnitSettings), typeof(UnloadRowView));

    /// <summary>
    /// The calibration factor is held as a string, unlike the numeric weight and moisture values.
    /// </summary>
    public static readonly BindableProperty CalibrationFactorProperty =
        BindableProperty.Create(nameof(CalibrationFactor), typeof(string), typeof(UnloadRowView));

    public static readonly BindableProperty CropMoistureProperty =
        BindableProperty.Create(nameof(CropMoisture), typeof(double), typeof(UnloadRowView));

    public UnloadRowView()
    {
        // Builds the child elements declared in the paired XAML, and has to run before those
        // elements exist.
        InitializeComponent();
    }

    public string CropName
    {
        // The cast assumes the stored value has the registered type, which SetValue enforces when
        // the value is written.
        get => (string)GetValue(CropNameProperty);
        set => SetValue(CropNameProperty, value);
    }

    public string FieldName
    {
        get => (string)GetValue(FieldNameProperty);
        set => SetValue(FieldNameProperty, value);
    }

    public string BinName
    {
        get => (string)GetValue(BinNameProperty);
        set => SetValue(BinNameProperty, value);
    }

    public string TruckName
    {
        get => (string)GetValue(TruckNameProperty);
        set => SetValue(TruckNameProperty, value);
    }

    public string StartDateTime
    {
        get => (string)GetValue(StartDateTimeProperty);
        set => SetValue(StartDateTimeProperty, value);
    }

    public string EndDateTime
    {
        get => (string)GetValue(EndDateTimeProperty);
        set => SetValue(EndDateTimeProperty, value);
    }

    public double ValueKg
    {
        get => (double)GetValue(ValueKgProperty);
        set => SetValue(ValueKgProperty, value);
    }

    public double ValueBushel
    {
        get => (double)GetValue(ValueBushelProperty);
        set => SetValue(ValueBushelProperty, value);
    }

    public IUnitSettings UnitSettings
    {
        get => (IUnitSettings)GetValue(UnitSettingsProperty);
        set => SetValue(UnitSettingsProperty, value);
    }

    public string CalibrationFactor
    {
        get => (string)GetValue(CalibrationFactorProperty);
        set => SetValue(CalibrationFactorProperty, value);
    }

    public double CropMoisture
    {
        get => (double)GetValue(CropMoistureProperty);
        set => SetValue(CropMoistureProperty, value);
    }
}
