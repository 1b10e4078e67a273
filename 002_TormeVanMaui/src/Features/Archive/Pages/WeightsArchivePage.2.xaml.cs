using TormeVan.Maui.Features.Archive.Pages;
using TormeVan.Maui.Features.Archive.TemplateSelectors;
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TormeVan.Maui.Features.Archive.Pages;

public partial class WeightsArchivePage : BasePage
{
    /// <summary>
    /// Templates must be added to Resources before the selector is built, because the selector
    /// reads them back through FindStaticResource.
    /// </summary>
    private void InitializeComponent()
    {
        var fieldWeightTemplate = new DataTemplate(LoadFieldWeightTemplate);
        Resources.Add("FieldWeightTemplate", fieldWeightTemplate);

        var truckWeightTemplate = new DataTemplate(LoadTruckWeightTemplate);
        Resources.Add("TruckWeightTemplate", truckWeightTemplate);

        var binWeightTemplate = new DataTemplate(LoadBinWeightTemplate);
        Resources.Add("BinWeightTemplate", binWeightTemplate);

        var weightsTemplateSelector = new WeightsTemplateSelector();
        weightsTemplateSelector.WeightsByFieldsTemplate = (DataTemplate)FindStaticResource("FieldWeightTemplate");
        weightsTemplateSelector.WeightsByTrucksTemplate = (DataTemplate)FindStaticResource("TruckWeightTemplate");
        weightsTemplateSelector.WeightsByBinsTemplate = (DataTemplate)FindStaticResource("BinWeightTemplate");
        Resources.Add("WeightsTemplateSelector", weightsTemplateSelector);

        var grid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(new GridLength(1.15, GridUnitType.Star)),
                new RowDefinition(new GridLength(0.9, GridUnitType.Star)),
                new RowDefinition(new GridLength(0.75, GridUnitType.Star)),
                new RowDefinition(new GridLength(10d, GridUnitType.Star)))
        };

        var headerBackground = new BoxView();
        Grid.SetRow(headerBackground, 0);
        headerBackground.SetValue(BoxView.ColorProperty, FindStaticResource("Primary"));
        grid.Children.Add(headerBackground);

        var titleLabel = new Label();
        Grid.SetRow(titleLabel, 0);
        titleLabel.SetValue(Label.TextProperty, ResourceStrings.Archive);
        titleLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
        titleLabel.SetValue(Label.TextColorProperty, FindStaticResource("SmokeWhite"));
        titleLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("TitleLabelStyle"));
        grid.Children.Add(titleLabel);

        var filterButton = new FontIconButton();
        Grid.SetRow(filterButton, 0);
        filterButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
        filterButton.SetValue(FontIconButton.IconColorProperty, Colors.White);
        filterButton.SetValue(FontIconButton.BackgroundColorValueProperty, FindStaticResource("Primary"));
        filterButton.SetBinding(FontIconButton.ButtonCommandProperty, nameof(WeightsArchivePageViewModel.NavigateToFilterPageCommand));
        filterButton.SetValue(FontIconButton.IconSourceProperty, "\uF0B0");
        grid.Children.Add(filterButton);

        var tabHeader = new WeightsTabHeader();
        Grid.SetRow(tabHeader, 1);
        tabHeader.SetBinding(WeightsTabHeader.FieldsPressedProperty, nameof(WeightsArchivePageViewModel.FieldsTabSelectedCommand));
        tabHeader.SetBinding(WeightsTabHeader.TrucksPressedProperty, nameof(WeightsArchivePageViewModel.TrucksTabSelectedCommand));
        tabHeader.SetBinding(WeightsTabHeader.BinsPressedProperty, nameof(WeightsArchivePageViewModel.BinsTabSelectedCommand));
        tabHeader.SetBinding(WeightsTabHeader.CurrentTabProperty, nameof(WeightsArchivePageViewModel.CurrentTab));
        grid.Children.Add(tabHeader);

        var sortControl = new SortControl();
        Grid.SetRow(sortControl, 2);
        sortControl.SetBinding(SortControl.SortChangedCommandProperty, nameof(WeightsArchivePageViewModel.ApplySortPressedCommand));
        sortControl.SetBinding(SortControl.SortFiltersProperty, nameof(WeightsArchivePageViewModel.CurrentSortOptions));
        sortControl.SetBinding(SortControl.SelectedFilterProperty, nameof(WeightsArchivePageViewModel.CurrentSortFilter));
        sortControl.SetBinding(SortControl.SortDirectionProperty, nameof(WeightsArchivePageViewModel.CurrentSortDirection));
        sortControl.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("Gray100"));
        grid.Children.Add(sortControl);

        var weightsList = new CollectionView();
        Grid.SetRow(weightsList, 3);
        weightsList.SetBinding(ItemsView.ItemsSourceProperty, nameof(WeightsArchivePageViewModel.CurrentList));
        weightsList.SetValue(ItemsView.ItemTemplateProperty, FindStaticResource("WeightsTemplateSelector"));
        weightsList.SetValue(ItemsView.EmptyViewProperty, "No Items");
        grid.Children.Add(weightsList);

        Content = grid;
    }

    /// <summary>
    /// Page resources override application-wide ones with the same key. A missing key returns null
    /// rather than throwing.
    /// </summary>
    private object FindStaticResource(string key)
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
