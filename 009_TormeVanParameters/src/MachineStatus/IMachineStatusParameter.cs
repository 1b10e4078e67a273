using System.Drawing;
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.MachineStatus;

/// <summary>
/// Decoded machine status plus related settings shown to the user.
/// </summary>
public interface IMachineStatusParameter : IPollingParameterContainer
{
    /// <summary>
    /// Event used to take care of a master data initialization error case when there's an error gettign the
    /// machine into the correct state during initial power up.
    /// </summary>
    event EventHandler<MasterDataInitializeState> MasterDataInitializeStateChanged;
    /// <summary>
    /// Tells whether status packets are still arriving before the values are trusted.
    /// </summary>
    bool IsReceivingUpdates();
    double WheelSpeedKPH { get; }
    bool WheelDirectionIsForward { get; }
    double WheelDirectionFiltered { get; }
    bool WheelDirectionRaw { get; }
    SteerLockMode SteerLockMode { get; }
    SteerLockSmState SteerLockSmState { get; }
    void SendAutoLockThreshold(double autoLockThreshold);
    double AutoLockThreshold { get; }
    double WheelDirectionEmaAlpha { get; }
    double MinimumGateCloseWheelSpeed { get; }
    double SpoutActiveFoldPosition { get; }
    double PTOSpeed { get; }
    double OdometerReadingKM { get; }
    bool GPSOnlineStatus { get; }
    bool AutoFoldFail { get; }
    HarnessLayout HarnessLayout { get; }
    NandTestResult NandTestResult { get; }
    MasterDataInitializeState MasterDataInitializeState { get; }
    ControllerRestoreState RestoreFilesPushedState { get; }
    bool AutoControlsDisabled { get; }
    Color AutoControlDisabledLabelColor { get; }
    string AutoControlDisabledText { get; }

    ushort DisplayUnits { get; }
    ushort DisplayRounding { get; }
    ushort DisplayType { get; }

    bool MoistureSensorOnlineStatus { get; }
    double CropMoisture { get; }
    double CropTemperature { get; }
    uint EmaAlpha1000ths { get; }
    int ZeroPointValue { get; }

    /// <summary>
    /// This is a bitmask for the polarities of the loadcells.  0 for positive (normal), 1 for negative (reversed).
    /// </summary>
    ushort LoadcellPolarities { get; }
    
    /// <summary>
    /// Whether or not the loadcell1 is in reverse
    /// </summary>
    bool Loadcell1Reversed { get; }
    
    /// <summary>
    /// Whether or not the loadcell2 is in reverse
    /// </summary>
    bool Loadcell2Reversed { get; }
    
    /// <summary>
    /// Whether or not the loadcell3 is in reverse
    /// </summary>
    bool Loadcell3Reversed { get; }
    
    /// <summary>
    /// Whether or not the loadcell4 is in reverse
    /// </summary>
    bool Loadcell4Reversed { get; }
    
    /// <summary>
    /// Whether or not the loadcell5 is in reverse
    /// </summary>
    bool Loadcell5Reversed { get; }
}
