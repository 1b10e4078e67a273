/*
 * Chooses the DataTemplate for each general-settings row by the row's Title. The templates are
 * settable properties supplied by the consumer. OnSelectTemplate compares the title against two
 * literal lists and then against individual ResourceStrings values, in a fixed order, and returns
 * the first match. There is no fallback template: anything unmatched throws NotSupportedException.
 */
using TormeVan.Common;
using TormeVan.Core.DataModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using System.Linq;

namespace TormeVan.Maui.Features.GeneralSettings.TemplateSelectors;

/// <summary>
/// Based on the item title, pick the associated DataTemplate for the setting.
/// </summary>
public class GeneralTemplateSelector : DataTemplateSelector
{
    public DataTemplate SettingTemplate { get; set; }
    public DataTemplate MasterSettingTemplate { get; set; }
    public DataTemplate UnloadWeightAlarmsTemplate { get; set;}
    public DataTemplate FoldFailAlarmTemplate { get; set; }
    public DataTemplate SteerLockTemplate { get; set; }
    public DataTemplate GroupUnloadsByTruckloadTemplate { get; set; }
    public DataTemplate TruckSelectionClearsPrevTruckTemplate { get; set; }
    public DataTemplate VisibleCartBalanceIndicatorTemplate { get; set; }
    public DataTemplate AugerUnfoldedAlarmTemplate { get; set; }
    public DataTemplate BinWarningTemplate { get; set; }
    /// <summary>
    /// Returned only when running on iOS.
    /// </summary>
    public DataTemplate ICloudStopLoginNotificationTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (item is ProductSettingItem psi)
        {
            // These are fixed English literals, unlike the ResourceStrings checks below. Contains
            // uses exact, case-sensitive comparison, so a title worded any other way falls through
            // to the later checks.
            string[] titles = ["Weight Unit", "Speed Unit", "Step Resolution", "Temperature Unit",
                "Area Unit", "Volume Unit", "Density Unit", "Selected Unit Type", "Connection Type", "Bin Unit Type Override", "Truck Unit Type Override"];
            if (titles.Contains(psi.Title))
            {
                return SettingTemplate;
            }

            // Checked after the unit list, so a title in both lists would get SettingTemplate.
            string[] mastertitles = ["Weight Filter Strength", "Display Type"];
            if (mastertitles.Contains(psi.Title))
            {
                return MasterSettingTemplate;
            }

            // Equals here is an instance call on Title, so a null Title throws
            // NullReferenceException at this point. The literal-list Contains checks above do not
            // throw for null.
            if (psi.Title.Equals(ResourceStrings.UnloadWeightAlarms))
            {
                return UnloadWeightAlarmsTemplate;
            }

            if (psi.Title.Equals(ResourceStrings.FoldFailAlarm))
            {
                return FoldFailAlarmTemplate;
            }

            if(psi.Title.Equals(ResourceStrings.VisibleSteerLockControls))
            {
                return SteerLockTemplate;
            }

            if(psi.Title.Equals(ResourceStrings.GroupByTruckload))
            {
                return GroupUnloadsByTruckloadTemplate;
            }

            if(psi.Title.Equals(ResourceStrings.TruckSelectionClearsPrevTruck))
            {
                return TruckSelectionClearsPrevTruckTemplate;
            }

            if (psi.Title.Equals(ResourceStrings.CartBalanceIndicator))
            {
                return VisibleCartBalanceIndicatorTemplate;
            }

            if (psi.Title.Equals(ResourceStrings.AugerUnfoldedAlarm))
            {
                return AugerUnfoldedAlarmTemplate;
            }

            if(psi.Title.Equals(ResourceStrings.BinVolumeWarningLimit))
            {
                return BinWarningTemplate;
            }

            // On non-iOS platforms this title matches nothing and reaches the exception below.
            if(DeviceInfo.Platform == DevicePlatform.iOS && psi.Title.Equals(ResourceStrings.ICloudStopLoginNotification))
            {
                return ICloudStopLoginNotificationTemplate;
            }

            // Titles with no matching template fail loudly rather than rendering with a default
            // template.
            throw new System.NotSupportedException($"{psi.Title} is not a valid ProductSettingItem");
        }

        // A null item would throw NullReferenceException from GetType before this message is
        // built.
        throw new System.NotSupportedException($"{item.GetType().Name} is not a valid GeneralTemplateSelector type");
    }
}
