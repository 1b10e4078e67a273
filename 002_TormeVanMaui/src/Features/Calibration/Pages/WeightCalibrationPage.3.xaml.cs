using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace TormeVan.Maui.Features.Calibration.Pages;

public partial class WeightCalibrationPage : BasePage
{
	private sealed partial class LoadRowTemplate
	{
		/// <summary>
		/// Builds a new grid each time it is called, so every row gets its own controls and visual
		/// state group.
		/// </summary>
		internal object LoadDataTemplate()
		{
			// Star widths are relative: .25, .25, .15 and .25 share the row width as 25/90, 25/90,
			// 15/90 and 25/90.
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

			// The group and state names must be "CommonStates", "Normal" and "Selected" so the
			// visual state manager applies the highlight when the list selects the row.
			var commonStates = new VisualStateGroup { Name = "CommonStates" };
			// Without an empty Normal state, the background would not return to its default after
			// the row is deselected.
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
			foreach (var path in new[] { "FieldName", "TruckName", "BinName", "CropName" })
			{
				var detailLabel = new Label();
				detailLabel.SetBinding(Label.TextProperty, new Binding(path));
				detailLabel.SetValue(Label.TextColorProperty, FindResource("PrimaryText"));
				detailLabel.FontSize = 14.0;
				detailsLayout.Children.Add(detailLabel);
			}
			grid.Children.Add(detailsLayout);

			// Column 1 stacks three labels: the time aligns to the top, the factor to the bottom,
			// and the weight label falls between them through its style.
			var endTimeLabel = new Label();
			Grid.SetColumn(endTimeLabel, 1);
			endTimeLabel.SetBinding(Label.TextProperty, new Binding("EndDateTimeString"));
			endTimeLabel.HorizontalTextAlignment = TextAlignment.End;
			endTimeLabel.VerticalTextAlignment = TextAlignment.Start;
			endTimeLabel.TextColor = Colors.Blue;
			endTimeLabel.FontSize = 14.0;
			grid.Children.Add(endTimeLabel);

			var weightLabel = new ValueWithDensityLabel();
			Grid.SetColumn(weightLabel, 1);
			weightLabel.SetValue(ValueWithDensityLabel.LabelStyleProperty, FindResource("UnloadWeightLabelStyle"));
			weightLabel.SetBinding(ValueWithDensityLabel.KgValueProperty, new Binding("Weight"));
			weightLabel.SetBinding(ValueWithDensityLabel.BushelDensityProperty, new Binding("CropDensity"));
			// Unit settings come from the page view model through the ancestor binding context,
			// because the row's binding context is the load item, not the page.
			weightLabel.SetBinding(ValueWithDensityLabel.UnitSettingsProperty, new Binding("UnitSettings", source: FindViewModel()));
			grid.Children.Add(weightLabel);

			var calibrationFactorLabel = new Label();
			Grid.SetColumn(calibrationFactorLabel, 1);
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
			// The time is shown again on the right, unchanged, because recalibration changes only
			// the weight.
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
			var correctedWeight = new MultiBinding
			{
				Converter = (IMultiValueConverter)FindResource("PostCalibrationWeightConverter")
			};
			correctedWeight.Bindings.Add(new Binding("Weight"));
			correctedWeight.Bindings.Add(new Binding("CalibrationFactor"));
			// The third value is the page's new factor, found on the ancestor view model; the
			// row's own factor comes second, so the converter sees old factor, then new.
			correctedWeight.Bindings.Add(new Binding("CalibrationFactor", source: FindViewModel()));
			correctedWeightLabel.SetBinding(ValueWithDensityLabel.KgValueProperty, correctedWeight);
			grid.Children.Add(correctedWeightLabel);

			var newCalibrationFactorLabel = new Label();
			Grid.SetColumn(newCalibrationFactorLabel, 3);
			newCalibrationFactorLabel.FontSize = new OnIdiom<double> { Phone = 12, Default = 14 };
			newCalibrationFactorLabel.HorizontalTextAlignment = TextAlignment.End;
			newCalibrationFactorLabel.VerticalTextAlignment = TextAlignment.End;
			newCalibrationFactorLabel.SetValue(Label.TextColorProperty, FindResource("Gray500"));
			// The same format as the row's factor, but bound to the page's new factor.
			newCalibrationFactorLabel.SetBinding(Label.TextProperty, new Binding("CalibrationFactorString", stringFormat: "Cal. Factor: {0}", source: FindViewModel()));
			grid.Children.Add(newCalibrationFactorLabel);

			return grid;
		}

		private static RelativeBindingSource FindViewModel()
		{
			return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WeightCalibrationPageViewModel));
		}

		private object FindResource(string key)
		{
			// Resources on the parent elements are searched in the order parentValues gives them,
			// and the first match wins over the application resources.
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

			// A missing key returns null, so a setter, style or color gets no value, and the
			// converter cast at line 109 yields null rather than throwing.
			return null;
		}
	}
}
