using TormeVan.Maui.Features.GeneralSettings.TemplateSelectors;
using TormeVan.Maui.Utils.Mvvm;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace TormeVan.Maui.Features.GeneralSettings.Pages;

public partial class GeneralSettingsPage : BasePage
{
    /// <summary>
    /// Built in code rather than XAML, so the template selector and its row templates live in the
    /// page resources.
    /// </summary>
    private ListView ThisListView;

    /// <summary>
    /// Row height is fixed per device: 50 on phones, 70 on tablets and desktops.
    /// </summary>
    private void InitializeComponent()
    {
        var settingTemplate = new DataTemplate(CreateSettingTemplate);
        var masterSettingTemplate = new DataTemplate(CreateMasterSettingTemplate);
        var binWarningTemplate = new DataTemplate(CreateBinWarningTemplate);
        var steerLockTemplate = new DataTemplate(CreateSteerLockTemplate);
        var unloadWeightAlarmsTemplate = new DataTemplate(CreateUnloadWeightAlarmsTemplate);
        var foldFailAlarmTemplate = new DataTemplate(CreateFoldFailAlarmTemplate);
        var augerUnfoldedAlarmTemplate = new DataTemplate(CreateAugerUnfoldedAlarmTemplate);
        var groupUnloadsByTruckloadTemplate = new DataTemplate(CreateGroupUnloadsByTruckloadTemplate);
        var truckSelectionClearsPrevTruckTemplate = new DataTemplate(CreateTruckSelectionClearsPrevTruckTemplate);
        var visibleCartBalanceIndicatorTemplate = new DataTemplate(CreateVisibleCartBalanceIndicatorTemplate);

        var templateSelector = new GeneralTemplateSelector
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
}
