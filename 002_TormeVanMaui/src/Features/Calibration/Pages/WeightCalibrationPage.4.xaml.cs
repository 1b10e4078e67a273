using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Core.DataModels;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class WeightCalibrationPage : BasePage
{
    /// <summary>
    /// Builds the template for one delivered-load row. Plain paths bind to the row's Truckload;
    /// bindings built with CreateViewModelSource read from the page view model instead.
    /// </summary>
    private Grid CreateTruckloadItemView()
    {
        var grid = new Grid
        {
            Padding = new Thickness(8),
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(0.25, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(0.25, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(0.15, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(0.25, GridUnitType.Star))
            }
        };

        // The group and state names must be "CommonStates" and "Selected", because those are the
        // names the visual state manager uses for selection, so the highlight background applies
        // only while the row is selected.
        var commonStates = new VisualStateGroup { Name = "CommonStates" };
        commonStates.States.Add(new VisualState { Name = "Normal" });
        var selectedState = new VisualState { Name = "Selected" };
        selectedState.Setters.Add(new Setter
        {
            Property = VisualElement.BackgroundColorProperty,
            Value = FindResource("PrimaryLight")
        });
        commonStates.States.Add(selectedState);
        VisualStateManager.GetVisualStateGroups(grid).Add(commonStates);

        // Phones get the smaller font for the two factor labels. The info and date labels keep a
        // fixed 14.
        double idiomFontSize = DeviceInfo.Idiom == DeviceIdiom.Phone ? 12d : 14d;

        // Field, truck, bin and crop sit in one row-direction flex layout in the first column.
        var infoLayout = new FlexLayout
        {
            AlignContent = FlexAlignContent.SpaceEvenly,
            Direction = FlexDirection.Row
        };
        Grid.SetColumn(infoLayout, 0);
        infoLayout.Children.Add(CreateInfoLabel(nameof(Truckload.FieldName)));
        infoLayout.Children.Add(CreateInfoLabel(nameof(Truckload.TruckName)));
        infoLayout.Children.Add(CreateInfoLabel(nameof(Truckload.BinName)));
        infoLayout.Children.Add(CreateInfoLabel(nameof(Truckload.CropName)));
        grid.Children.Add(infoLayout);

        // The load time appears twice, in columns 1 and 3, once above each weight label.
        grid.Children.Add(CreateDateTimeLabel(1));

        // Shows either kilograms or bushels depending on the current unit type. It therefore needs
        // both values and the unit settings bound.
        var weightLabel = new ConvertingValueLabel();
        Grid.SetColumn(weightLabel, 1);
        weightLabel.SetValue(ConvertingValueLabel.LabelStyleProperty, FindResource("UnloadWeightLabelStyle"));
        weightLabel.SetBinding(ConvertingValueLabel.CurrentUnitTypeProperty, new Binding("UnitSettings.UnitType", source: CreateViewModelSource()));
        weightLabel.SetBinding(ConvertingValueLabel.ValueKgProperty, nameof(Truckload.TotalWeightKg));
        weightLabel.SetBinding(ConvertingValueLabel.ValueBushelProperty, nameof(Truckload.AccumulatedVolumeBushels));
        weightLabel.SetBinding(ConvertingValueLabel.UnitSettingsProperty, new Binding("UnitSettings", source: CreateViewModelSource()));
        weightLabel.SetValue(ConvertingValueLabel.ShowUnitsProperty, true);
        grid.Children.Add(weightLabel);

        // Shares column 1 with the weight label and is aligned to the bottom end. The date label
        // is aligned to the top, so the three do not overlap.
        var avgFactorLabel = new Label
        {
            FontSize = idiomFontSize,
            HorizontalTextAlignment = TextAlignment.End,
            VerticalTextAlignment = TextAlignment.End
        };
        Grid.SetColumn(avgFactorLabel, 1);
        avgFactorLabel.SetValue(Label.TextColorProperty, FindResource("Gray500"));
        // Three decimals, so a factor of 1.0234 shows as "Avg. Cal. Factor: 1.023".
        avgFactorLabel.SetBinding(Label.TextProperty, new Binding(nameof(Truckload.AvgCalibrationFactor), stringFormat: "Avg. Cal. Factor: {0:0.000}"));
        grid.Children.Add(avgFactorLabel);

        // Fixed 50-unit-wide icon in the narrow 0.15-star column between the raw and calibrated
        // halves.
        var truckIcon = new FALabel
        {
            WidthRequest = 50d,
            HorizontalOptions = LayoutOptions.End
        };
        Grid.SetColumn(truckIcon, 2);
        truckIcon.SetValue(FALabel.TextColorProperty, FindResource("Truck"));
        truckIcon.SetValue(FALabel.ImageSourceProperty, "\uF30B");
        grid.Children.Add(truckIcon);

        grid.Children.Add(CreateDateTimeLabel(3));

        var calibratedWeightLabel = new ValueWithDensityLabel();
        Grid.SetColumn(calibratedWeightLabel, 3);
        calibratedWeightLabel.SetValue(ValueWithDensityLabel.LabelStyleProperty, FindResource("UnloadWeightLabelStyle"));
        calibratedWeightLabel.SetBinding(ValueWithDensityLabel.BushelDensityProperty, nameof(Truckload.AvgCropDensity));
        calibratedWeightLabel.SetBinding(ValueWithDensityLabel.UnitSettingsProperty, new Binding("UnitSettings", source: CreateViewModelSource()));
        // The calibrated weight is derived from three inputs in this order: the load's total kg,
        // its average calibration factor, and the page's current calibration factor. The converter
        // resolved from resources receives them positionally.
        var calibratedWeightBinding = new MultiBinding
        {
            Converter = (IMultiValueConverter)FindResource("PostCalibrationWeightConverter")
        };
        calibratedWeightBinding.Bindings.Add(new Binding(nameof(Truckload.TotalWeightKg)));
        calibratedWeightBinding.Bindings.Add(new Binding(nameof(Truckload.AvgCalibrationFactor)));
        // Reads the view model's factor rather than the row's, so every row recomputes when the
        // current factor changes.
        calibratedWeightBinding.Bindings.Add(new Binding("CalibrationFactor", source: CreateViewModelSource()));
        calibratedWeightLabel.SetBinding(ValueWithDensityLabel.KgValueProperty, calibratedWeightBinding);
        grid.Children.Add(calibratedWeightLabel);

        var currentFactorLabel = new Label
        {
            FontSize = idiomFontSize,
            HorizontalTextAlignment = TextAlignment.End,
            VerticalTextAlignment = TextAlignment.End
        };
        Grid.SetColumn(currentFactorLabel, 3);
        currentFactorLabel.SetValue(Label.TextColorProperty, FindResource("Gray500"));
        // Bound to the view model's preformatted string, so no numeric format is applied here.
        currentFactorLabel.SetBinding(Label.TextProperty, new Binding("CalibrationFactorString", stringFormat: "Avg. Cal. Factor: {0}", source: CreateViewModelSource()));
        grid.Children.Add(currentFactorLabel);

        return grid;
    }

    private Label CreateInfoLabel(string path)
    {
        var label = new Label { FontSize = 14d };
        label.SetBinding(Label.TextProperty, path);
        label.SetValue(Label.TextColorProperty, FindResource("PrimaryText"));
        return label;
    }

    private static Label CreateDateTimeLabel(int column)
    {
        var label = new Label
        {
            HorizontalTextAlignment = TextAlignment.End,
            VerticalTextAlignment = TextAlignment.Start,
            TextColor = Colors.Blue,
            FontSize = 14d
        };
        Grid.SetColumn(label, column);
        label.SetBinding(Label.TextProperty, new Binding(nameof(Truckload.DateTimeString), BindingMode.OneWay));
        return label;
    }

    /// <summary>
    /// Walks up the visual tree to the first ancestor whose binding context is a
    /// WeightCalibrationPageViewModel. This lets a row reach page-level state even though its own
    /// context is a Truckload.
    /// </summary>
    private static RelativeBindingSource CreateViewModelSource()
    {
        return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WeightCalibrationPageViewModel));
    }

    /// <summary>
    /// The page's resources are searched before the application's, so a page-level key overrides an
    /// application-level one. If the key is found in neither, the result is null.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }

        return null;
    }
}
