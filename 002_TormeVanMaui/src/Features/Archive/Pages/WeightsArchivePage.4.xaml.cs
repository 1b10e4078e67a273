using System.Collections.Generic;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace TormeVan.Maui.Features.Archive.Pages;

public partial class WeightsArchivePage : BasePage
{
    private DataTemplate CreateFieldTemplate() => new DataTemplate(CreateFieldItem);

    private Grid CreateFieldItem()
    {
        // Phones get smaller fonts and half the padding, 4 instead of 8.
        bool isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;

        // Row 0 holds the names and values; row 1 is a one-unit-high strip for the divider. The
        // value column is Auto-sized so the names take the remaining width.
        var grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(1.0))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var namesLayout = new StackLayout
        {
            Padding = new Thickness(isPhone ? 4 : 8)
        };

        var nameLabel = new Label
        {
            FontSize = isPhone ? 17 : 22,
            FontAttributes = FontAttributes.Bold
        };
        nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(Field.Name)));
        nameLabel.SetValue(Label.TextColorProperty, FindTemplateResource("PrimaryText"));
        namesLayout.Children.Add(nameLabel);

        var clientLabel = new Label
        {
            FontSize = isPhone ? 14 : 17
        };
        clientLabel.SetBinding(Label.TextProperty, new Binding("ParentFarm.ParentClient.Name"));
        clientLabel.SetValue(Label.TextColorProperty, FindTemplateResource("PrimaryText"));
        namesLayout.Children.Add(clientLabel);

        var farmLabel = new Label
        {
            FontSize = isPhone ? 14 : 17
        };
        farmLabel.SetBinding(Label.TextProperty, new Binding("ParentFarm.Name"));
        farmLabel.SetValue(Label.TextColorProperty, FindTemplateResource("PrimaryText"));
        namesLayout.Children.Add(farmLabel);

        // No row or column is set, so both stacks default to row 0; this one sits in column 0.
        grid.Children.Add(namesLayout);

        var valuesLayout = new StackLayout
        {
            Padding = new Thickness(isPhone ? 4 : 8)
        };

        var accumulatedLabel = new ConvertingValueLabel();
        accumulatedLabel.SetValue(ConvertingValueLabel.LabelStyleProperty, FindTemplateResource("AccumulatedValueListLabelStyle"));
        // Unit settings live on the page view model, not on the field item, so these bindings
        // search up the visual tree for an ancestor whose binding context is a
        // WeightsArchivePageViewModel.
        accumulatedLabel.SetBinding(ConvertingValueLabel.CurrentUnitTypeProperty, new Binding("UnitSettings.UnitType", source: CreateViewModelSource()));
        accumulatedLabel.SetBinding(ConvertingValueLabel.UnitSettingsProperty, new Binding("UnitSettings", source: CreateViewModelSource()));
        accumulatedLabel.SetBinding(ConvertingValueLabel.ValueKgProperty, new Binding("AccumulatedWeightKg"));
        accumulatedLabel.SetBinding(ConvertingValueLabel.ValueBushelProperty, new Binding("AccumulatedVolumeBushels"));
        valuesLayout.Children.Add(accumulatedLabel);

        var yieldLabel = new YieldLabel();
        yieldLabel.SetValue(YieldLabel.LabelStyleProperty, FindTemplateResource("YieldDetailStyle"));
        yieldLabel.SetBinding(YieldLabel.ValueAcreProperty, new Binding("Area.Acres"));
        yieldLabel.SetBinding(YieldLabel.ValueKgProperty, new Binding("AccumulatedWeightKg"));
        yieldLabel.SetBinding(YieldLabel.ValueBushelProperty, new Binding("AccumulatedVolumeBushels"));
        yieldLabel.SetBinding(YieldLabel.UnitSettingsProperty, new Binding("UnitSettings", source: CreateViewModelSource()));
        valuesLayout.Children.Add(yieldLabel);

        // Lacks a Grid.Column setting, so it also lands in column 0 and does not fill the Auto
        // column.
        grid.Children.Add(valuesLayout);

        var divider = new BoxView();
        divider.SetValue(Grid.RowProperty, 1);
        divider.SetValue(Grid.ColumnProperty, 0);
        // Spans both columns so the divider runs the full row width.
        divider.SetValue(Grid.ColumnSpanProperty, 2);
        divider.SetValue(VisualElement.StyleProperty, FindTemplateResource("RowDivider"));
        grid.Children.Add(divider);

        return grid;
    }

    /// <summary>
    /// Returns a new source on every call, one per binding, and resolves only after the row is
    /// placed inside the page.
    /// </summary>
    private static RelativeBindingSource CreateViewModelSource() =>
        new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WeightsArchivePageViewModel));

    /// <summary>
    /// Looks in the page's own resources first, then the application's, so a page-level key
    /// overrides an app-wide one; a key missing from both throws instead of leaving the property
    /// unset.
    /// </summary>
    private object FindTemplateResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out object value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }
}
