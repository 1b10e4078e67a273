using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.Archive.Pages;

public partial class WeightsArchivePage : BasePage
{
    public WeightsArchivePage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds the row template for one truck; each row's binding context is a truck item exposing
    /// Name, TotalAccumulatedWeightKg and TotalAccumulatedVolumeBushels.
    /// </summary>
    private DataTemplate CreateTruckTotalTemplate()
    {
        // The factory runs once per realized row, so every row gets its own grid and labels.
        return new DataTemplate(() =>
        {
            // The star row holds the content and the 1-unit row holds the divider, so the divider
            // keeps a fixed height.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(1))
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                }
            };

            var nameLabel = new Label
            {
                Padding = new Thickness(ByIdiom(4, 8)),
                FontSize = ByIdiom(17, 22),
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, "Name");
            nameLabel.SetValue(Label.TextColorProperty, FindStaticResource("PrimaryText"));
            grid.Children.Add(nameLabel);

            var totalLabel = new ConvertingValueLabel
            {
                Padding = new Thickness(ByIdiom(4, 8))
            };
            Grid.SetColumn(totalLabel, 0);
            totalLabel.SetValue(ConvertingValueLabel.LabelStyleProperty, FindStaticResource("AccumulatedValueListLabelStyle"));
            // Unit settings live on the page view model, not on the truck item, so these bindings
            // look up the ancestor binding context.
            totalLabel.SetBinding(ConvertingValueLabel.CurrentUnitTypeProperty,
                new Binding("UnitSettings.UnitType", source: ViewModelSource()));
            totalLabel.SetBinding(ConvertingValueLabel.ValueKgProperty, "TotalAccumulatedWeightKg");
            totalLabel.SetBinding(ConvertingValueLabel.ValueBushelProperty, "TotalAccumulatedVolumeBushels");
            totalLabel.SetBinding(ConvertingValueLabel.UnitSettingsProperty,
                new Binding("UnitSettings", source: ViewModelSource()));
            grid.Children.Add(totalLabel);

            var divider = new BoxView();
            // Spans both columns so the divider crosses the full row width.
            Grid.SetRow(divider, 1);
            Grid.SetColumn(divider, 0);
            Grid.SetColumnSpan(divider, 2);
            divider.SetValue(VisualElement.StyleProperty, FindStaticResource("RowDivider"));
            grid.Children.Add(divider);

            return grid;
        });
    }

    private static RelativeBindingSource ViewModelSource()
    {
        return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WeightsArchivePageViewModel));
    }

    /// <summary>
    /// Phones get the first, smaller value; every other idiom gets the second.
    /// </summary>
    private static double ByIdiom(double phone, double other)
    {
        return DeviceInfo.Idiom == DeviceIdiom.Phone ? phone : other;
    }

    /// <summary>
    /// Page resources take precedence over application resources; returns null when neither has the
    /// key.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
