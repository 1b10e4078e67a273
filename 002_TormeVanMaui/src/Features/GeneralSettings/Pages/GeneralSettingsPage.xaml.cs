/*
 * Builds the general settings screen in code as a single list whose rows come from the view
 * model's GeneralSettingsSource. A template selector chooses, per item, either a title-and-detail
 * row or a toggle row. Each toggle row binds its switch to a named property on the page's view
 * model. Templates are also stored in the page resources, and row taps are forwarded to the view
 * model's RowTappedCommand.
 */
using System.Collections.Generic;
using TormeVan.Core.DataModels;
using TormeVan.Maui.Features.GeneralSettings.TemplateSelectors;
using TormeVan.Maui.Utils;
using TormeVan.Maui.Utils.Mvvm;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace TormeVan.Maui.Features.GeneralSettings.Pages;

public partial class GeneralSettingsPage : BasePage
{
    private ListView ThisListView;

    public GeneralSettingsPage(GeneralSettingsPageViewModel vm)
        : base(vm, "General")
    {
        InitializeComponent();
        BindingContext = vm;

    }

    /// <summary>
    /// Resources is replaced here before any cell is built, so template factories calling
    /// FindStaticResource see this dictionary. Keys missing from it, such as colours and styles,
    /// fall through to the application resources.
    /// </summary>
    private void InitializeComponent()
    {
        var settingTemplate = CreateProductSettingItemTemplate();
        var masterSettingTemplate = CreateProductSettingItemTemplate();
        var binWarningTemplate = CreateProductSettingItemTemplate();
        var steerLockTemplate = CreateSwitchSettingTemplate(nameof(GeneralSettingsPageViewModel.VisibleSteerLockControl));
        var unloadWeightAlarmsTemplate = CreateSwitchSettingTemplate(nameof(GeneralSettingsPageViewModel.UnloadWeightAlarms));
        var foldFailAlarmTemplate = CreateSwitchSettingTemplate(nameof(GeneralSettingsPageViewModel.FoldFailAlarm));
        var augerUnfoldedAlarmTemplate = CreateSwitchSettingTemplate(nameof(GeneralSettingsPageViewModel.AugerUnfoldedAlarm));
        var groupUnloadsByTruckloadTemplate = CreateSwitchSettingTemplate(nameof(GeneralSettingsPageViewModel.GroupUnloadsByTruckload));
        var truckSelectionClearsPrevTruckTemplate = CreateSwitchSettingTemplate(nameof(GeneralSettingsPageViewModel.TruckSelectionClearsPrevTruck));
        var visibleCartBalanceIndicatorTemplate = CreateSwitchSettingTemplate(nameof(GeneralSettingsPageViewModel.VisibleCartBalanceIndicator));

        var templateSelector = new TemplateSelectors.GeneralTemplateSelector
        {
            SettingTemplate = settingTemplate,
            MasterSettingTemplate = masterSettingTemplate,
            UnloadWeightAlarmsTemplate = unloadWeightAlarmsTemplate,
            FoldFailAlarmTemplate = foldFailAlarmTemplate,
            AugerUnfoldedAlarmTemplate = augerUnfoldedAlarmTemplate,
            SteerLockTemplate = steerLockTemplate,
            GroupUnloadsByTruckloadTemplate = groupUnloadsByTruckloadTemplate,
            TruckSelectionClearsPrevTruckTemplate = truckSelectionClearsPrevTruckTemplate,
            BinWarningTemplate = binWarningTemplate,
            VisibleCartBalanceIndicatorTemplate = visibleCartBalanceIndicatorTemplate
        };

        Resources = new ResourceDictionary
        {
            { "SettingTemplate", settingTemplate },
            { "MasterSettingTemplate", masterSettingTemplate },
            { "BinWarningTemplate", binWarningTemplate },
            { "SteerLockTemplate", steerLockTemplate },
            { "UnloadWeightAlarmsTemplate", unloadWeightAlarmsTemplate },
            { "FoldFailAlarmTemplate", foldFailAlarmTemplate },
            { "AugerUnfoldedAlarmTemplate", augerUnfoldedAlarmTemplate },
            { "GroupUnloadsByTruckloadTemplate", groupUnloadsByTruckloadTemplate },
            { "TruckSelectionClearsPrevTruckTemplate", truckSelectionClearsPrevTruckTemplate },
            { "VisibleCartBalanceIndicatorTemplate", visibleCartBalanceIndicatorTemplate },
            { "GeneralTemplateSelector", templateSelector }
        };

        ThisListView = new ListView
        {
            StyleId = "ThisListView",
            SelectionMode = ListViewSelectionMode.None,
            RowHeight = DeviceInfo.Idiom == DeviceIdiom.Phone ? 50 : 70,
            ItemTemplate = templateSelector
        };
        ThisListView.SetBinding(ListView.ItemsSourceProperty, nameof(GeneralSettingsPageViewModel.GeneralSettingsSource));

        var rowTappedBehavior = new EventToCommandBehavior<ItemTappedEventArgs>
        {
            EventName = "ItemTapped"
        };
        rowTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, nameof(GeneralSettingsPageViewModel.RowTappedCommand));
        rowTappedBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding(nameof(BindingContext), source: ThisListView));
        ThisListView.Behaviors.Add(rowTappedBehavior);

        Content = ThisListView;
    }

    /// <summary>
    /// Each call returns a separate DataTemplate, so the setting, master setting and bin warning
    /// templates are distinct objects. All three produce identical rows.
    /// </summary>
    private DataTemplate CreateProductSettingItemTemplate()
    {
        return new DataTemplate(() =>
        {
            // These sizes match the list's RowHeight (50 on phone, 70 otherwise), so the grid
            // fills the row exactly.
            var isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;
            var fontSize = isPhone ? 17d : 22d;

            // Row 0 takes the remaining height for content, and row 1 is a fixed 1-unit line for
            // the divider.
            var grid = new Grid
            {
                HeightRequest = isPhone ? 50d : 70d,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(1d))
                }
            };

            var titleSpan = new Span { FontSize = fontSize };
            titleSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Title));
            titleSpan.SetValue(Span.TextColorProperty, FindStaticResource("PrimaryText"));

            // This span pushes the detail text onto a second line under the title within one
            // label.
            var lineBreakSpan = new Span { Text = "\n", FontSize = fontSize };

            var detailSpan = new Span { FontSize = fontSize };
            detailSpan.SetBinding(Span.TextProperty, nameof(ProductSettingItem.Detail));
            detailSpan.SetValue(Span.TextColorProperty, FindStaticResource("Gray600"));

            var formattedText = new FormattedString();
            formattedText.Spans.Add(titleSpan);
            formattedText.Spans.Add(lineBreakSpan);
            formattedText.Spans.Add(detailSpan);

            // InputTransparent lets taps reach the cell, so ItemTapped still fires when the label
            // is touched.
            var label = new Label
            {
                InputTransparent = true,
                Margin = new Thickness(10d, 0d),
                FormattedText = formattedText
            };
            Grid.SetRow(label, 0);
            label.SetBinding(VisualElement.IsEnabledProperty, nameof(ProductSettingItem.IsEnabled));
            grid.Children.Add(label);

            var divider = new BoxView();
            Grid.SetRow(divider, 1);
            divider.SetValue(VisualElement.StyleProperty, FindStaticResource("RowDivider"));
            grid.Children.Add(divider);

            return new ViewCell { View = grid };
        });
    }

    /// <summary>
    /// Lookup order is page resources, then application resources. If neither has the key, it
    /// throws KeyNotFoundException, which surfaces when a cell is created rather than at page
    /// construction.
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

        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }

    /// <summary>
    /// A toggle row: the setting's title and a switch bound to the page view model's property of
    /// the given name.
    /// </summary>
    private DataTemplate CreateSwitchSettingTemplate(string propertyName)
    {
        return new DataTemplate(() =>
        {
            var isPhone = DeviceInfo.Idiom == DeviceIdiom.Phone;
            var grid = new Grid
            {
                HeightRequest = isPhone ? 50d : 70d,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(1d))
                }
            };

            var titleLabel = new Label { Margin = new Thickness(10d, 0d), VerticalOptions = LayoutOptions.Center, FontSize = isPhone ? 17d : 22d };
            titleLabel.SetBinding(Label.TextProperty, nameof(ProductSettingItem.Title));
            titleLabel.SetValue(Label.TextColorProperty, FindStaticResource("PrimaryText"));
            grid.Children.Add(titleLabel);

            var toggle = new Switch { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(10d, 0d) };
            // The switch binds to the nearest ancestor binding context of the page view model
            // type, not to the row item. Every row built from one template therefore shows the
            // same view model property.
            toggle.SetBinding(Switch.IsToggledProperty, new Binding(propertyName, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(GeneralSettingsPageViewModel))));
            grid.Children.Add(toggle);

            var divider = new BoxView();
            Grid.SetRow(divider, 1);
            divider.SetValue(VisualElement.StyleProperty, FindStaticResource("RowDivider"));
            grid.Children.Add(divider);

            return new ViewCell { View = grid };
        });
    }
}
