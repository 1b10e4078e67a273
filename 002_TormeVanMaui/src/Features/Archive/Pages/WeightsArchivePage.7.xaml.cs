using TormeVan.Farm.FarmObjects;

using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace TormeVan.Maui.Features.Archive.Pages;

public partial class WeightsArchivePage : BasePage
{
    /// <summary>
    /// Builds one row per bin: a star row for name and value, and a 1-unit row holding the divider
    /// that spans both columns.
    /// </summary>
    private DataTemplate CreateBinTemplate()
    {
        return new DataTemplate(() =>
        {
            // Evaluated each time a row is created, so phones get 4 padding and 17 font while
            // other idioms get 8 and 22.
            bool isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;

            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(1d))
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                }
            };

            var nameLabel = new Label
            {
                Padding = new Thickness(isPhone ? 4 : 8),
                FontSize = isPhone ? 17 : 22,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, nameof(Bin.Name));
            nameLabel.SetValue(Label.TextColorProperty, FindResource("PrimaryText"));
            grid.Children.Add(nameLabel);

            var valueLabel = new ConvertingValueLabel
            {
                Padding = new Thickness(isPhone ? 4 : 8)
            };
            Grid.SetColumn(valueLabel, 1);
            valueLabel.SetValue(ConvertingValueLabel.LabelStyleProperty, FindResource("AccumulatedValueListLabelStyle"));
            // The row's binding context is the bin, so unit settings come from the nearest
            // ancestor whose binding context is the page view model; rows placed outside such an
            // ancestor get no unit type.
            valueLabel.SetBinding(ConvertingValueLabel.CurrentUnitTypeProperty,
                new Binding("UnitSettings.UnitType", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WeightsArchivePageViewModel))));
            // Both kg and bushel values are bound so the label can show whichever the current unit
            // type calls for.
            valueLabel.SetBinding(ConvertingValueLabel.ValueKgProperty, nameof(Bin.AccumulatedWeightKg));
            valueLabel.SetBinding(ConvertingValueLabel.ValueBushelProperty, nameof(Bin.AccumulatedVolumeBushels));
            valueLabel.SetBinding(ConvertingValueLabel.UnitSettingsProperty,
                new Binding("UnitSettings", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WeightsArchivePageViewModel))));
            grid.Children.Add(valueLabel);

            var divider = new BoxView();
            Grid.SetRow(divider, 1);
            Grid.SetColumn(divider, 0);
            Grid.SetColumnSpan(divider, 2);
            divider.SetValue(VisualElement.StyleProperty, FindResource("RowDivider"));
            grid.Children.Add(divider);

            return grid;
        });
    }

    /// <summary>
    /// Page resources take precedence over application resources; a key found in neither yields
    /// null, which is then applied as the property value.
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
