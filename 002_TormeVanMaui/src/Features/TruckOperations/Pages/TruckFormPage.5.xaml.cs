using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.TruckOperations.Pages {
    public partial class TruckFormPage : TormeVan.Maui.Utils.Mvvm.BasePage
    {
        private sealed partial class na
        {
            /// <summary>
            /// Builds one list row on each call, so every item gets its own controls; the row's
            /// binding context is the item, read through Truck's member names.
            /// </summary>
            internal object LoadDataTemplate() {
                // Star widths 95 and 5 split the row 95 to 5 percent, leaving the narrow right
                // column for the remove button.
                var grid = new Grid {
                    ColumnDefinitions = new ColumnDefinitionCollection(
                        new ColumnDefinition(new GridLength(95, GridUnitType.Star)),
                        new ColumnDefinition(new GridLength(5, GridUnitType.Star))),
                    RowSpacing = new OnIdiom<double> { Phone = 4, Default = 8 },
                    ColumnSpacing = new OnIdiom<double> { Phone = 4, Default = 8 },
                    Margin = new Thickness(0, 5),
                    RowDefinitions = new RowDefinitionCollection(
                        new RowDefinition { Height = new OnIdiom<GridLength> { Phone = 52, Default = 80 } })
                };

                var propertyButtonValueConverter = new PropertyButtonValueConverter();
                propertyButtonValueConverter.SetValue(Grid.RowProperty, 0);
                propertyButtonValueConverter.SetValue(Grid.ColumnProperty, 0);
                propertyButtonValueConverter.SetBinding(PropertyButtonValueConverter.NameProperty, new Binding(nameof(Truck.Name)));
                // "Weight" is a fixed unit type: this row always shows capacity as a weight.
                propertyButtonValueConverter.SetValue(PropertyButtonValueConverter.CurrentUnitTypeProperty, "Weight");
                // Edit and remove commands live on the page's view model, not the row item, so
                // they are found by walking up to the nearest ancestor whose binding context is a
                // TruckFormPageViewModel.
                propertyButtonValueConverter.SetBinding(PropertyButtonValueConverter.ButtonCommandProperty,
                    new Binding("EditCompartmentCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(TruckFormPageViewModel))));
                // "." passes the whole bound item to the edit command, while the remove button
                // below passes only its Id.
                propertyButtonValueConverter.SetBinding(PropertyButtonValueConverter.CommandParameterProperty, new Binding("."));
                propertyButtonValueConverter.SetBinding(PropertyButtonValueConverter.WeightCapacityKgProperty, new Binding(nameof(Truck.WeightCapacityKg)));
                // Unit settings come from the page view model too, so a change of chosen units
                // reaches every row without touching the items.
                propertyButtonValueConverter.SetBinding(PropertyButtonValueConverter.UnitSettingsProperty,
                    new Binding("UnitSettings", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(TruckFormPageViewModel))));
                grid.Add(propertyButtonValueConverter);

                var fontIconButton = new FontIconButton();
                fontIconButton.SetValue(Grid.RowProperty, 0);
                fontIconButton.SetValue(Grid.ColumnProperty, 1);
                fontIconButton.SetBinding(FontIconButton.ButtonCommandProperty,
                    new Binding("RemoveCompartmentCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(TruckFormPageViewModel))));
                fontIconButton.SetValue(FontIconButton.IconSourceProperty, "\uf1f8");
                fontIconButton.SetBinding(FontIconButton.ButtonCommandParameterProperty, new Binding(nameof(Truck.Id)));
                fontIconButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.Transparent);
                fontIconButton.SetValue(VisualElement.WidthRequestProperty, 50.0);
                fontIconButton.SetValue(VisualElement.HeightRequestProperty, 50.0);
                fontIconButton.SetValue(View.MarginProperty, new Thickness(5));
                fontIconButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                fontIconButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                grid.Add(fontIconButton);
                return grid;
            }
        }
    }
}
