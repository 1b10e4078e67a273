/*
 * Builds the weight calibration page. Its two lists show rows that are built in code rather than
 * in XAML. Each row is a four-column grid: item details, the before-calibration values, an arrow
 * glyph, and the after-calibration values. The after-calibration weight comes from a
 * PostCalibrationWeightConverter multibinding that combines the item's weight and factor with the
 * page view model's current factor. Row bindings reach the view model through a
 * FindAncestorBindingContext relative source. Resources are looked up on the page first, then on
 * the application, and a missing key yields null.
 */
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Maui.UI.Controls.Shared;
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
	/// The view model is passed to the base page and also set as BindingContext. The row templates'
	/// relative-source bindings depend on finding that context as an ancestor.
	/// </summary>
	public WeightCalibrationPage(WeightCalibrationPageViewModel vm) : base(vm)
	{
		InitializeComponent();
		// The two lists' rows are built in code: an unload with its weight before and after the
		// calibration, or a truckload.
		UnloadsList.ItemTemplate = new DataTemplate(new LoadRowTemplate(this).LoadDataTemplate);
		// The method group becomes the template's factory, so each row gets a fresh grid with its
		// own bindings rather than shared elements.
		TruckloadsList.ItemTemplate = new DataTemplate(CreateTruckloadItemView);
		// Row bindings that search for a WeightCalibrationPageViewModel ancestor context resolve
		// against this value. Without it, the unit settings and current factor columns stay
		// unbound.
		BindingContext = vm;
	}

    /// <summary>
    /// Builds one truckload row whose binding context is the item. The star widths
    /// 0.25/0.25/0.15/0.25 sum to 0.9, so each 0.25 column gets about 27.8% of the width and the
    /// arrow column about 16.7%.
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

        // The group must be named CommonStates so that the list's selection handling finds the
        // Selected state. The empty Normal state gives the manager a state to return to when the
        // row is deselected.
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

        // Gives 12 on phones and 14 elsewhere. The factor labels use it; the unload template gets
        // the same sizes through OnIdiom.
        double idiomFontSize = DeviceInfo.Idiom == DeviceIdiom.Phone ? 12d : 14d;

        var infoLayout = new FlexLayout
        {
            AlignContent = FlexAlignContent.SpaceEvenly,
            Direction = FlexDirection.Row
        };
        // Only column 0 holds the details. The flex row lays out field, truck, bin and crop side
        // by side.
        Grid.SetColumn(infoLayout, 0);
        infoLayout.Children.Add(CreateInfoLabel(nameof(Truckload.FieldName)));
        infoLayout.Children.Add(CreateInfoLabel(nameof(Truckload.TruckName)));
        infoLayout.Children.Add(CreateInfoLabel(nameof(Truckload.BinName)));
        infoLayout.Children.Add(CreateInfoLabel(nameof(Truckload.CropName)));
        grid.Children.Add(infoLayout);

        // Several elements share column 1. They are kept apart by vertical alignment: the date is
        // at the top (Start) and the factor text at the bottom (End).
        grid.Children.Add(CreateDateTimeLabel(1));

        var weightLabel = new ConvertingValueLabel();
        Grid.SetColumn(weightLabel, 1);
        weightLabel.SetValue(ConvertingValueLabel.LabelStyleProperty, FindResource("UnloadWeightLabelStyle"));
        // The unit type and unit settings come from the page view model, not from the truckload
        // item.
        weightLabel.SetBinding(ConvertingValueLabel.CurrentUnitTypeProperty, new Binding("UnitSettings.UnitType", source: CreateViewModelSource()));
        // Both the kg total and the bushel volume are bound, so the label has each raw value
        // available.
        weightLabel.SetBinding(ConvertingValueLabel.ValueKgProperty, nameof(Truckload.TotalWeightKg));
        weightLabel.SetBinding(ConvertingValueLabel.ValueBushelProperty, nameof(Truckload.AccumulatedVolumeBushels));
        weightLabel.SetBinding(ConvertingValueLabel.UnitSettingsProperty, new Binding("UnitSettings", source: CreateViewModelSource()));
        weightLabel.SetValue(ConvertingValueLabel.ShowUnitsProperty, true);
        grid.Children.Add(weightLabel);

        var avgFactorLabel = new Label
        {
            FontSize = idiomFontSize,
            HorizontalTextAlignment = TextAlignment.End,
            VerticalTextAlignment = TextAlignment.End
        };
        Grid.SetColumn(avgFactorLabel, 1);
        avgFactorLabel.SetValue(Label.TextColorProperty, FindResource("Gray500"));
        // The format keeps three decimals, so an average factor of 1.02345 shows as "Avg. Cal.
        // Factor: 1.023".
        avgFactorLabel.SetBinding(Label.TextProperty, new Binding(nameof(Truckload.AvgCalibrationFactor), stringFormat: "Avg. Cal. Factor: {0:0.000}"));
        grid.Children.Add(avgFactorLabel);

        var truckIcon = new FALabel
        {
            WidthRequest = 50d,
            HorizontalOptions = LayoutOptions.End
        };
        Grid.SetColumn(truckIcon, 2);
        truckIcon.SetValue(FALabel.TextColorProperty, FindResource("Truck"));
        truckIcon.SetValue(FALabel.ImageSourceProperty, "\uF30B");
        grid.Children.Add(truckIcon);

        // Column 3 shows the same DateTimeString as column 1, so the before and after sides carry
        // the same time.
        grid.Children.Add(CreateDateTimeLabel(3));

        var calibratedWeightLabel = new ValueWithDensityLabel();
        Grid.SetColumn(calibratedWeightLabel, 3);
        calibratedWeightLabel.SetValue(ValueWithDensityLabel.LabelStyleProperty, FindResource("UnloadWeightLabelStyle"));
        calibratedWeightLabel.SetBinding(ValueWithDensityLabel.BushelDensityProperty, nameof(Truckload.AvgCropDensity));
        calibratedWeightLabel.SetBinding(ValueWithDensityLabel.UnitSettingsProperty, new Binding("UnitSettings", source: CreateViewModelSource()));
        // The converter receives the values in the order the bindings are added: the item's
        // TotalWeightKg, its AvgCalibrationFactor, then the view model's CalibrationFactor.
        // Reordering them changes what the converter sees.
        var calibratedWeightBinding = new MultiBinding
        {
            Converter = (IMultiValueConverter)FindResource("PostCalibrationWeightConverter")
        };
        calibratedWeightBinding.Bindings.Add(new Binding(nameof(Truckload.TotalWeightKg)));
        calibratedWeightBinding.Bindings.Add(new Binding(nameof(Truckload.AvgCalibrationFactor)));
        // Because this source is the view model, changing its CalibrationFactor re-evaluates the
        // calibrated weight on every visible row.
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
        // Unlike the per-item factor in column 1, this text binds to the view model's factor
        // string, so all rows show the same current factor.
        currentFactorLabel.SetBinding(Label.TextProperty, new Binding("CalibrationFactorString", stringFormat: "Cal. Factor: {0}", source: CreateViewModelSource()));
        grid.Children.Add(currentFactorLabel);

        return grid;
    }

    /// <summary>
    /// Binds the label text to the given property path on the row item, with a fixed size of 14.
    /// </summary>
    private Label CreateInfoLabel(string path)
    {
        var label = new Label { FontSize = 14d };
        label.SetBinding(Label.TextProperty, path);
        label.SetValue(Label.TextColorProperty, FindResource("PrimaryText"));
        return label;
    }

    /// <summary>
    /// Static, so it cannot use page resources; the text colour is fixed to blue. The binding is
    /// one-way from the item's DateTimeString.
    /// </summary>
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
    /// Each call returns a new source that walks up the visual tree to the first ancestor whose
    /// BindingContext is a WeightCalibrationPageViewModel.
    /// </summary>
    private static RelativeBindingSource CreateViewModelSource()
    {
        return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WeightCalibrationPageViewModel));
    }

    /// <summary>
    /// Checks only the page's own Resources, then the application's. Application.Current is
    /// null-checked first, and null is returned when the key is found in neither.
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

	private sealed partial class LoadRowTemplate
	{
		/// <summary>
		/// Elements whose Resources are searched in the given order. Entries that are not
		/// VisualElements are skipped.
		/// </summary>
		private readonly object[] parentValues;

		/// <summary>
		/// With params, the page can be passed as a single argument and becomes the first, and here
		/// the only, place searched.
		/// </summary>
		internal LoadRowTemplate(params object[] parentValues) => this.parentValues = parentValues;

		/// <summary>
		/// Builds one unload row. It returns object so it matches the Func&lt;object&gt; that
		/// DataTemplate takes.
		/// </summary>
		internal object LoadDataTemplate()
		{
			var grid = new Grid
			{
				Padding = new Thickness(8),
				ColumnDefinitions =
				{
					new ColumnDefinition(new GridLength(.25, GridUnitType.Star)),
					new ColumnDefinition(new GridLength(.25, GridUnitType.Star)),
					new ColumnDefinition(new GridLength(.15, GridUnitType.Star)),
					new ColumnDefinition(new GridLength(.25, GridUnitType.Star))
				}
			};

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

			var detailsLayout = new FlexLayout
			{
				AlignContent = FlexAlignContent.SpaceEvenly,
				Direction = FlexDirection.Row
			};
			Grid.SetColumn(detailsLayout, 0);
			// The property paths are plain strings, so each must match a property name on the
			// unload item exactly or the label stays blank.
			foreach (var path in new[] { "FieldName", "TruckName", "BinName", "CropName" })
			{
				var detailLabel = new Label();
				detailLabel.SetBinding(Label.TextProperty, new Binding(path));
				detailLabel.SetValue(Label.TextColorProperty, FindResource("PrimaryText"));
				detailLabel.FontSize = 14.0;
				detailsLayout.Children.Add(detailLabel);
			}
			grid.Children.Add(detailsLayout);

			var endTimeLabel = new Label();
			Grid.SetColumn(endTimeLabel, 1);
			// The before and after columns both bind EndDateTimeString, so they show the same
			// time.
			endTimeLabel.SetBinding(Label.TextProperty, new Binding("EndDateTimeString"));
			endTimeLabel.HorizontalTextAlignment = TextAlignment.End;
			endTimeLabel.VerticalTextAlignment = TextAlignment.Start;
			endTimeLabel.TextColor = Colors.Blue;
			endTimeLabel.FontSize = 14.0;
			grid.Children.Add(endTimeLabel);

			var weightLabel = new ValueWithDensityLabel();
			Grid.SetColumn(weightLabel, 1);
			weightLabel.SetValue(ValueWithDensityLabel.LabelStyleProperty, FindResource("UnloadWeightLabelStyle"));
			// The item's Weight feeds the kg value, and its CropDensity feeds the density. Only
			// UnitSettings comes from the view model.
			weightLabel.SetBinding(ValueWithDensityLabel.KgValueProperty, new Binding("Weight"));
			weightLabel.SetBinding(ValueWithDensityLabel.BushelDensityProperty, new Binding("CropDensity"));
			weightLabel.SetBinding(ValueWithDensityLabel.UnitSettingsProperty, new Binding("UnitSettings", source: FindViewModel()));
			grid.Children.Add(weightLabel);

			var calibrationFactorLabel = new Label();
			Grid.SetColumn(calibrationFactorLabel, 1);
			// OnIdiom<double> converts to a double when assigned: 12 on phones, 14 on every other
			// idiom.
			calibrationFactorLabel.FontSize = new OnIdiom<double> { Phone = 12, Default = 14 };
			calibrationFactorLabel.HorizontalTextAlignment = TextAlignment.End;
			calibrationFactorLabel.VerticalTextAlignment = TextAlignment.End;
			calibrationFactorLabel.SetValue(Label.TextColorProperty, FindResource("Gray500"));
			calibrationFactorLabel.SetBinding(Label.TextProperty, new Binding("CalibrationFactorString", stringFormat: "Cal. Factor: {0}"));
			grid.Children.Add(calibrationFactorLabel);

			var arrowLabel = new FALabel();
			Grid.SetColumn(arrowLabel, 2);
			arrowLabel.WidthRequest = 50.0;
			arrowLabel.HorizontalOptions = LayoutOptions.End;
			arrowLabel.SetValue(FALabel.TextColorProperty, FindResource("Primary"));
			arrowLabel.SetValue(FALabel.ImageSourceProperty, "\uF30B");
			grid.Children.Add(arrowLabel);

			var newEndTimeLabel = new Label();
			Grid.SetColumn(newEndTimeLabel, 3);
			newEndTimeLabel.SetBinding(Label.TextProperty, new Binding("EndDateTimeString"));
			newEndTimeLabel.HorizontalTextAlignment = TextAlignment.End;
			newEndTimeLabel.VerticalTextAlignment = TextAlignment.Start;
			newEndTimeLabel.TextColor = Colors.Blue;
			newEndTimeLabel.FontSize = 14.0;
			grid.Children.Add(newEndTimeLabel);

			var correctedWeightLabel = new ValueWithDensityLabel();
			Grid.SetColumn(correctedWeightLabel, 3);
			correctedWeightLabel.SetValue(ValueWithDensityLabel.LabelStyleProperty, FindResource("UnloadWeightLabelStyle"));
			correctedWeightLabel.SetBinding(ValueWithDensityLabel.BushelDensityProperty, new Binding("CropDensity"));
			correctedWeightLabel.SetBinding(ValueWithDensityLabel.UnitSettingsProperty, new Binding("UnitSettings", source: FindViewModel()));
			// The after weight is computed the same way as in the truckload row, but from this
			// item's Weight and CalibrationFactor rather than total and average values.
			var correctedWeight = new MultiBinding
			{
				Converter = (IMultiValueConverter)FindResource("PostCalibrationWeightConverter")
			};
			correctedWeight.Bindings.Add(new Binding("Weight"));
			correctedWeight.Bindings.Add(new Binding("CalibrationFactor"));
			// The path is the same as in the previous binding, but the source differs. The earlier
			// binding reads the row item's factor, and this one reads the view model's current
			// factor.
			correctedWeight.Bindings.Add(new Binding("CalibrationFactor", source: FindViewModel()));
			correctedWeightLabel.SetBinding(ValueWithDensityLabel.KgValueProperty, correctedWeight);
			grid.Children.Add(correctedWeightLabel);

			var newCalibrationFactorLabel = new Label();
			Grid.SetColumn(newCalibrationFactorLabel, 3);
			newCalibrationFactorLabel.FontSize = new OnIdiom<double> { Phone = 12, Default = 14 };
			newCalibrationFactorLabel.HorizontalTextAlignment = TextAlignment.End;
			newCalibrationFactorLabel.VerticalTextAlignment = TextAlignment.End;
			newCalibrationFactorLabel.SetValue(Label.TextColorProperty, FindResource("Gray500"));
			// Takes the factor string from the view model, while the column-1 label shows the
			// item's own CalibrationFactorString.
			newCalibrationFactorLabel.SetBinding(Label.TextProperty, new Binding("CalibrationFactorString", stringFormat: "Cal. Factor: {0}", source: FindViewModel()));
			grid.Children.Add(newCalibrationFactorLabel);

			return grid;
		}

		/// <summary>
		/// Matches the page's CreateViewModelSource. It is repeated here because the nested class
		/// has no access to the page's private static helper through an instance.
		/// </summary>
		private static RelativeBindingSource FindViewModel()
		{
			return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WeightCalibrationPageViewModel));
		}

		/// <summary>
		/// The first parent that has the key wins, then the application resources are checked, and
		/// null is returned if neither has it.
		/// </summary>
		private object FindResource(string key)
		{
			foreach (var parent in parentValues)
			{
				if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
				{
					return value;
				}
			}

			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
			{
				return appValue;
			}

			return null;
		}
	}
}
