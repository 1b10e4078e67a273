using CommunityToolkit.Mvvm.Messaging;
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Farm.FarmObjects;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace TormeVan.Maui.Features.FieldOperations.Pages;

public partial class SelectFieldPage : BasePage
{
    /// <summary>
    /// Builds the item template for the farm list. Each row's BindingContext is a farm item, so
    /// anything the page's view model must supply is found through an ancestor lookup.
    /// </summary>
    private DataTemplate CreateFarmTemplate()
    {
        return new DataTemplate(() =>
        {
            // This is evaluated each time the template creates a row, so phone and tablet sizes
            // follow the device idiom: a 50 or 90 unit row plus a 1 unit line below it.
            var isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;

            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(isPhone ? 50d : 90d),
                    new RowDefinition(1d)),
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(72d))
            };

            var rowTap = new TapGestureRecognizer();
            // The row's own context is the farm, so the command is looked up on the nearest
            // ancestor whose BindingContext is a SelectFieldPageViewModel.
            rowTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("RowTappedCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SelectFieldPageViewModel))));
            // Binding to "." passes the farm item itself as the command parameter.
            rowTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(rowTap);

            VisualStateManager.SetVisualStateGroups(grid, new VisualStateGroupList
            {
                new VisualStateGroup
                {
                    // The group and state names must be "CommonStates" and "Selected", the names
                    // the list control uses when it marks a row as selected.
                    Name = "CommonStates",
                    States =
                    {
                        new VisualState { Name = "Normal" },
                        new VisualState
                        {
                            Name = "Selected",
                            Setters =
                            {
                                new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("PrimaryLight") }
                            }
                        }
                    }
                }
            });

            var nameLabel = new Label
            {
                Margin = isPhone ? new Thickness(4, 0) : new Thickness(10, 0),
                FontSize = isPhone ? 17 : 24,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            nameLabel.SetValue(Label.TextColorProperty, FindResource("PrimaryText"));
            grid.Children.Add(nameLabel);

            var editButton = new FontIconButton();
            Grid.SetRow(editButton, 0);
            // Spanning both rows centres the button across the full height of the row.
            Grid.SetRowSpan(editButton, 2);
            Grid.SetColumn(editButton, 1);
            editButton.SetValue(FontIconButton.IconSourceProperty, "\uF304");
            editButton.SetValue(FontIconButton.BackgroundColorValueProperty, Colors.Transparent);
            editButton.SetBinding(FontIconButton.ButtonCommandProperty,
                new Binding("EditFarmCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SelectFieldPageViewModel))));
            // The button stays in the layout but is hidden unless the view model allows editing.
            editButton.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("AllowEditing", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SelectFieldPageViewModel))));
            editButton.SetBinding(FontIconButton.ButtonCommandParameterProperty, new Binding("."));
            grid.Children.Add(editButton);

            var separator = new BoxView();
            Grid.SetRow(separator, 2);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 4);
            separator.SetValue(VisualElement.BackgroundColorProperty, FindResource("Gray500"));
            grid.Children.Add(separator);

            return grid;
        });
    }

    /// <summary>
    /// Looks in the page's resources first, then in the application's. Returns null when neither
    /// has the key, which leaves the target property unset.
    /// </summary>
    private object? FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
    }
}
