/*
 * Builds a truckload summary row in code. A two-column header stacks labels bound to this
 * control's own properties on the left and shows the total through a ValueWithDensityLabel on the
 * right. Below it sit a hidden list of unload rows and a thin separator. Tapping the header
 * toggles the list, which is rebuilt from Unloads whenever Unloads or UnitSettings is replaced,
 * with each tap on an unload passing that load to RowTappedCommand.
 */
using System.Windows.Input;
using TormeVan.Common;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.UI.Controls.Shared;

/// <summary>
/// A truckload's row: its date, truck, crop, field, bin, total and averages. Tapping it shows or hides
/// its unloads; tapping an unload runs RowTappedCommand with that unload.
/// </summary>
public class TruckloadExpandingRow : ContentView
{
    public static readonly BindableProperty CropNameProperty = BindableProperty.Create(nameof(CropName), typeof(string), typeof(TruckloadExpandingRow));
    public static readonly BindableProperty FieldNameProperty = BindableProperty.Create(nameof(FieldName), typeof(string), typeof(TruckloadExpandingRow));
    public static readonly BindableProperty TruckNameProperty = BindableProperty.Create(nameof(TruckName), typeof(string), typeof(TruckloadExpandingRow));
    public static readonly BindableProperty BinNameProperty = BindableProperty.Create(nameof(BinName), typeof(string), typeof(TruckloadExpandingRow));
    public static readonly BindableProperty DateTimeStringProperty = BindableProperty.Create(nameof(DateTimeString), typeof(string), typeof(TruckloadExpandingRow));
    public static readonly BindableProperty ValueKgProperty = BindableProperty.Create(nameof(ValueKg), typeof(double), typeof(TruckloadExpandingRow), 0d);
    public static readonly BindableProperty ValueBushelProperty = BindableProperty.Create(nameof(ValueBushel), typeof(double), typeof(TruckloadExpandingRow), 0d);
    /// <summary>
    /// Replacing the settings rebuilds the unload rows, since each row takes the settings reference
    /// when it is made. The header total follows by binding instead.
    /// </summary>
    public static readonly BindableProperty UnitSettingsProperty = BindableProperty.Create(nameof(UnitSettings), typeof(IUnitSettings), typeof(TruckloadExpandingRow),
        propertyChanged: (bindable, _, _) => ((TruckloadExpandingRow)bindable).FillUnloads());
    public static readonly BindableProperty AverageCalibrationFactorProperty = BindableProperty.Create(nameof(AverageCalibrationFactor), typeof(double), typeof(TruckloadExpandingRow), 0d);
    public static readonly BindableProperty AverageMoistureProperty = BindableProperty.Create(nameof(AverageMoisture), typeof(double), typeof(TruckloadExpandingRow), 0d);
    /// <summary>
    /// Only assigning a different sequence triggers a rebuild. Items added to or changed in the
    /// same collection are not picked up until Unloads is set again.
    /// </summary>
    public static readonly BindableProperty UnloadsProperty = BindableProperty.Create(nameof(Unloads), typeof(IEnumerable<ILoad>), typeof(TruckloadExpandingRow),
        propertyChanged: (bindable, _, _) => ((TruckloadExpandingRow)bindable).FillUnloads());
    public static readonly BindableProperty RowTappedCommandProperty = BindableProperty.Create(nameof(RowTappedCommand), typeof(ICommand), typeof(TruckloadExpandingRow));

    private readonly VerticalStackLayout _unloads = new() { IsVisible = false };

    public TruckloadExpandingRow()
    {
        var header = new Grid { Padding = 10, ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
        // Moisture keeps one decimal, so 14.26 shows as "14.3 %". The calibration factor keeps one
        // to four decimals, so 1.0 shows as "1.0" and 1.23456 as "1.2346".
        var details = new VerticalStackLayout
        {
            Children =
            {
                Bound(nameof(DateTimeString), "{0}"),
                Bound(nameof(TruckName), "{0}"),
                Bound(nameof(CropName), "{0}"),
                Bound(nameof(FieldName), "{0}"),
                Bound(nameof(BinName), "{0}"),
                Bound(nameof(AverageMoisture), "{0:0.0} %"),
                Bound(nameof(AverageCalibrationFactor), "Cal. Factor: {0:0.0###}"),
            }
        };
        header.Add(details, 0, 0);
        var total = new ValueWithDensityLabel { VerticalOptions = LayoutOptions.Center };
        // Explicit source bindings tie the total to this control's properties whatever
        // BindingContext it inherits.
        total.SetBinding(ValueWithDensityLabel.KgValueProperty, new Binding(nameof(ValueKg), source: this));
        total.SetBinding(ValueWithDensityLabel.BushelDensityProperty, new Binding(nameof(ValueBushel), source: this));
        total.SetBinding(ValueWithDensityLabel.UnitSettingsProperty, new Binding(nameof(UnitSettings), source: this));
        header.Add(total, 1, 0);
        // Visibility flips on each tap while the rows inside are kept, so reopening does not
        // rebuild them.
        header.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => _unloads.IsVisible = !_unloads.IsVisible) });

        // Stack order is the header, then the unload list directly under it, then a one-unit-high
        // light grey line closing the row.
        Content = new VerticalStackLayout { Children = { header, _unloads, new BoxView { HeightRequest = 1, Color = Colors.LightGray } } };
    }

    public string CropName { get => (string)GetValue(CropNameProperty); set => SetValue(CropNameProperty, value); }
    public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }
    public string TruckName { get => (string)GetValue(TruckNameProperty); set => SetValue(TruckNameProperty, value); }
    public string BinName { get => (string)GetValue(BinNameProperty); set => SetValue(BinNameProperty, value); }
    public string DateTimeString { get => (string)GetValue(DateTimeStringProperty); set => SetValue(DateTimeStringProperty, value); }
    public double ValueKg { get => (double)GetValue(ValueKgProperty); set => SetValue(ValueKgProperty, value); }
    public double ValueBushel { get => (double)GetValue(ValueBushelProperty); set => SetValue(ValueBushelProperty, value); }
    public IUnitSettings UnitSettings { get => (IUnitSettings)GetValue(UnitSettingsProperty); set => SetValue(UnitSettingsProperty, value); }
    public double AverageCalibrationFactor { get => (double)GetValue(AverageCalibrationFactorProperty); set => SetValue(AverageCalibrationFactorProperty, value); }
    public double AverageMoisture { get => (double)GetValue(AverageMoistureProperty); set => SetValue(AverageMoistureProperty, value); }
    public IEnumerable<ILoad> Unloads { get => (IEnumerable<ILoad>)GetValue(UnloadsProperty); set => SetValue(UnloadsProperty, value); }
    public ICommand RowTappedCommand { get => (ICommand)GetValue(RowTappedCommandProperty); set => SetValue(RowTappedCommandProperty, value); }

    private Label Bound(string property, string format)
    {
        var label = new Label();
        // With this control as the source, each label tracks one of its bindable properties rather
        // than the inherited BindingContext, and the format is applied to the value before
        // display.
        label.SetBinding(Label.TextProperty, new Binding(property, stringFormat: format, source: this));
        return label;
    }

    /// <summary>
    /// One row per unload, in the truckload's order.
    /// </summary>
    private void FillUnloads()
    {
        // Clearing first makes each rebuild replace the rows rather than append to them; a null
        // Unloads leaves the list empty.
        _unloads.Children.Clear();
        foreach (var load in Unloads ?? Enumerable.Empty<ILoad>())
        {
            // Each row holds the load's values as they are at rebuild time. Times are converted to
            // local time and formatted with the current culture, so 14:05 local shows as "2:05 PM"
            // in an English culture.
            var row = new UnloadRowForTruckloadView
            {
                CropName = load.CropName,
                FieldName = load.FieldName,
                BinName = load.BinName,
                StartDateTime = load.StartDateTime.ToLocalTime().ToString("h:mm tt"),
                EndDateTime = load.EndDateTime.ToLocalTime().ToString("h:mm tt"),
                ValueKg = load.Weight,
                ValueBushel = load.CropDensity,
                CropMoisture = load.CropMoisture,
                CalibrationFactor = load.CalibrationFactor.ToString("0.0###"),
                UnitSettings = UnitSettings,
            };
            // RowTappedCommand is read at tap time, so a command bound after the rebuild still
            // runs. It executes with the tapped load and no CanExecute check, and nothing happens
            // when it is null.
            row.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => RowTappedCommand?.Execute(load)) });
            _unloads.Children.Add(row);
        }
    }
}
