/*
 * Keys that name each kind of parameter container; CartParameterContainer sets its ContainerType
 * to Cart. The members have no explicit numbers, so they count from zero in declaration order, and
 * inserting or reordering a member above another shifts its value. Each alias shares its target's
 * value, so the two compare equal, and turning such a value into text may return either name.
 */
namespace TormeVan.Parameters.Common;

public enum ContainerId
{
    MachineStatus,
    MerlinWeight,
    MachineHours,
    MachineSensors,
    JoystickControl,
    MachineControl,
    ControllerFarmInfo,
    SetControllerFarmInfo,
    ModeControl,
    ModeRefresh,
    UnloadWeightChangeStatus,
    SmartFilterResult,
    WifiSettings,
    MemoryControl,
    EepromCrcData,
    JoystickStatuses,
    ControllerFileCrc,
    ControllerDateTime,
    Cart,                        // Mapped to CartParameterContainer
    StoredParameters,
    Logging,
    MerlinSettings,
    UnloadDetected,

    // The names the app looks the containers up by (one value, two names).
    MachineSensorReading = MachineSensors,
    ModeKey = ModeControl,
    Joystick = JoystickControl,
    JoystickStatus = JoystickStatuses,
    UnloadWeightChange = UnloadWeightChangeStatus,
    Wifi = WifiSettings,
    LoggingControl = Logging,
    CurrentControllerFarmInfo = ControllerFarmInfo,
}
