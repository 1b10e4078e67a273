/*
 * Contract for the app's persisted settings: unit choices, cloud login and channel, the selected
 * cart and controller, alarm and display toggles, and per-cart file bookkeeping. Most members are
 * read-write. A few are get-only, and four events are named after the display and alarm settings
 * they accompany.
 */
using TormeVan.Common.Enums;
using RenviRio.Protocol;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TormeVan.Common.SavedProperties
{
    public interface IVelmezoSavedProperties
    {
        bool AcceptedTermsAndConditions { get; set; }

        /// <summary>
        /// Get-only, so callers can read these values but cannot set them through this interface.
        /// </summary>
        uint BootloaderSoftwarePartNumber { get; }
        SoftwareVersion ExpectedControllerVersion { get; }

        bool ReconnectAsMaster { get; set; }

        UnitType UnitType { get; set; }
        WeightUnit WeightUnit { get; set; }
        AreaUnit AreaUnitValue { get; set; }
        VolumeUnit VolumeUnit { get; set; }
        DensityUnit DensityUnit { get; set; }
        ProductValueResolution WeightStepValue { get; set; }

        ListSortDirection UnloadSortDirection { get; set; }

        string SavedEmail { get; set; }

        /// <summary>
        /// Int64, the same key type as CartIds, so the selected cart can be looked up there.
        /// </summary>
        Int64 SelectedCartGuid { get; set; }

        string SelectedControllerSerialNumber { get; set; }

        string CloudBearerToken { get; set; }

        /// <summary>
        /// Channel used for syncing files to S3
        /// </summary>
        string CloudPrivateChannelName { get; set; }

        string CloudUserEmail { get; set; }

        /// <summary>
        /// Keyed by Int64 like CartIds; the setter replaces the whole dictionary rather than one
        /// entry.
        /// </summary>
        Dictionary<Int64, DiagnosticsInformation> LastControllerDiagnosticsLogsDownload { get; set; }

        /// <summary>
        /// Known carts, keyed by Cart Id
        /// </summary>
        Dictionary<Int64, CartInformation> CartIds { get; set; }

        /// <summary>
        /// Used as a VisibleObjectBinding value to toggle vertical position of
        /// HorizontalTargetLineView on BinLevelPage
        /// </summary>
        double ZeroTarePointValue { get; set; }

        /// <summary>
        /// This event and the three after it share names with VisibleSteerLockControl,
        /// VisibleBalanceCartIndicator, AugerUnfoldedAlarm and the bin volume limit.
        /// </summary>
        event EventHandler<EventArgs> VisibleSteerLockControlUpdated;

        event EventHandler<EventArgs> VisibleCartBalanceIndicatorUpdated;

        event EventHandler<EventArgs> AugerUnfoldedAlarmUpdated;

        event EventHandler<EventArgs> BinVolumeWarningLimitUpdated;

        bool UnloadWeightAlarms { get; set; }

        bool LoadCellPersistentFault { get; set; }

        bool FoldFailAlarm {  get; set; }

        TemperatureUnit TemperatureUnit { get; set; }

        bool GroupUnloadsByTruckload { get; set; }

        bool TruckSelectionClearsPrevTruck { get; set; }

        bool ICloudStopLoginNotification { get; set; }

        /// <summary>
        /// Held in bushels, whatever VolumeUnit is selected.
        /// </summary>
        double BinWarningVolumeLimitBushels { get; set; }

        bool VisibleSteerLockControl { get; set; }

        bool VisibleBalanceCartIndicator { get; set; }

        bool AugerUnfoldedAlarm {  get; set; }

        Dictionary<string, FailedUefInformation> FailedUefFiles { get; set; }

        event EventHandler<EventArgs> GroupUnloadsByTruckloadUpdated;

        ConnectionType ConnectionType { get; set; }

        /// <summary>
        /// These overrides use UnitType values that can differ from the general UnitType setting.
        /// </summary>
        UnitType BinUnitTypeOverride { get; set; }

        UnitType TruckUnitTypeOverride { get; set; }

        /// <summary>
        /// A HashSet, so duplicate entries collapse to one.
        /// </summary>
        HashSet<string> SelectedCartPurgedUefFiles { get; set; }
        Dictionary<string, DateTime> SelectedCartControllerFiles { get; set; }

        SpeedUnit SpeedUnit { get; set; }

        string CloudBaseUrlOverride { get; set; }
    }
}
