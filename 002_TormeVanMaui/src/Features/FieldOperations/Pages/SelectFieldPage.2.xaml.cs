using CommunityToolkit.Maui.Markup;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using TormeVan.Maui.Features.FieldOperations.TemplateSelectors;
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common.Enums;
using static Microsoft.Maui.Controls.GridRowsColumns;

namespace TormeVan.Maui.Features.FieldOperations.Pages;

public partial class SelectFieldPage : BasePage
{
    /// <summary>
    /// Builds the page in code; the three item templates must be in Resources before the selector
    /// reads them, or the Resources lookups throw.
    /// </summary>
    private void InitializeComponent()
    {
        Resources.Add("ClientsListItem", new DataTemplate(() => new Label().Bind(label => label.Text, nameof(ClientFarmField.FullName))));
        Resources.Add("FarmsListItem", new DataTemplate(() => new Label().Bind(label => label.Text, nameof(ClientFarmField.FullName))));
        Resources.Add("FieldsListItem", new DataTemplate(() => new Label().Bind(label => label.Text, nameof(ClientFarmField.FullName))));
        Resources.Add("SelectFieldTemplateSelector", new SelectFieldPageTemplateSelector { FarmsTemplate = (DataTemplate)Resources["FarmsListItem"], ClientsTemplate = (DataTemplate)Resources["ClientsListItem"], FieldsTemplate = (DataTemplate)Resources["FieldsListItem"] });

        Content = new Grid
        {
            RowDefinitions = Rows.Define(Star, Star, 1, Stars(8)),
            ColumnDefinitions = Columns.Define(Stars(4), Star, Star),

            Children =
            {
                new FieldsTabHeader()
                .Row(0).Column(0).ColumnSpan(2)
                .Bind(FieldsTabHeader.ClientsPressedProperty, nameof(SelectFieldPageViewModel.ClientsTabSelectedCommand))
                .Bind(FieldsTabHeader.FarmsPressedProperty, nameof(SelectFieldPageViewModel.FarmsTabSelectedCommand))
                .Bind(FieldsTabHeader.FieldsPressedProperty, nameof(SelectFieldPageViewModel.FieldsTabSelectedCommand))
                .Bind(FieldsTabHeader.CurrentTabProperty, nameof(SelectFieldPageViewModel.CurrentTab)),

                new SortControl()
                .Row(1).Column(0)
                .Bind(SortControl.SortChangedCommandProperty, nameof(SelectFieldPageViewModel.ApplySortPressedCommand))
                .Bind(SortControl.SortFiltersProperty, nameof(SelectFieldPageViewModel.SortFilters))
                .Bind(SortControl.SelectedFilterProperty, nameof(SelectFieldPageViewModel.CurrentSortFilter))
                .Bind(SortControl.SortDirectionProperty,nameof(SelectFieldPageViewModel.CurrentSortDirection))
                .BackgroundColor(Colors.White),

                new FontIconButton 
                {
                   IconSource = "\uF002",
                   BackgroundColorValue = Colors.Transparent,
                }
                .Row(1).Column(1)
                .Bind(FontIconButton.ButtonCommandProperty, nameof(SelectFieldPageViewModel.SearchCommand))
                .Bind(VisualElement.IsVisibleProperty, nameof(SelectFieldPageViewModel.AllowEditing)),

                new FontIconButton 
                {
                   IconSource = "\uF067",
                   BackgroundColorValue = Colors.Transparent,
                }
                .Row(1).Column(2)
                .Bind(FontIconButton.ButtonCommandProperty, nameof(SelectFieldPageViewModel.AddCommand))
                .Bind(VisualElement.IsVisibleProperty, nameof(SelectFieldPageViewModel.AllowEditing)),

                new BoxView()
                .Row(2).ColumnSpan(3)
                .Color((Color)Application.Current!.Resources["PrimaryText"]),

                new CollectionView()
                {
                    EmptyView = "No Items",
                    SelectionMode = SelectionMode.Single, 
                    ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 1 },
                }
                 .Row(3).Column(0).ColumnSpan(3)
                 .ItemTemplate((DataTemplate)Resources["SelectFieldTemplateSelector"])
                 .Bind(ItemsView.ItemsSourceProperty, nameof(SelectFieldPageViewModel.CurrentList))
                 .Bind(SelectableItemsView.SelectedItemProperty, nameof(SelectFieldPageViewModel.SelectedItem))
            }
        };
    }
}
