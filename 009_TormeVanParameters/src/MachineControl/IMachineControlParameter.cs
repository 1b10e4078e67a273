/*
 * Polling container for sending settings to the controller. These cover disabling auto control,
 * angle calibration and sensor reversal, and resetting the SpoutZ hardstops. They also cover auger
 * duty-cycle and position limits, scale display and filter values, steer lock, manual unload,
 * loadcell polarities, the merlin address, and wheel and PTO pulse settings. The value types vary
 * by method: doubles for the auger limits, ints for the display and pulse settings, and ushort for
 * the polarities and address.
 */
using TormeVan.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Parameters.MachineControl;

public interface IMachineControlParameter : IPollingParameterContainer
{
    void SetAutomaticControlDisabled(bool disable_auto_controls);
    void SendAngleCalibration(AngleCalibrationData angleCalibrationData);
    void SendReverseSetting(SensorReverseData reverseSettingData);
    void SendResetSpoutZHardstops();
    void SendAugerGateMaxDutyCycle(double maxDutyCycle);
    void SendAugerPivotMaxDutyCycle(double maxDutyCycle);
    void SendAugerGateMaxOpen(double maxOpen);
    void SendAugerPivotMinStop(double minStop);
    void SendAugerPivotHome(double home);
    void SendAugerPivotAutoUp(bool augerPivotAutoUp);
    void SendAugerXMaxDutyCycle(double maxDutyCycle);
    void SendAugerZMaxDutyCycle(double maxDutyCycle);
    void SendAugerFoldMaxDutyCycle(double maxDutyCycle);
    void SendAugerFoldMinDutyCycle(double minDutyCycle);
    void SendAugerSpoutzHomeDutyCycle(double homeDutyCycle);
    void SendDisplaytUnit(int displayUnit);
    void SendDisplayResolution(int displayResolution);
    void SendDisplayType(int displayType);
    void SendEmaAlpha(int emaAlpha);
    void SendZeroPointValue(int zeroPointValue);
    void SendWheelDirectionEmaAlpha(double EmaAplha);
    void SendSteerLockMode(TormeVan.Common.Enums.SteerLockMode SteerLockMode);
    void SendManualUnloadControl(TormeVan.Common.Enums.ManualUnloadControl manualUnloadControl);
    /// <summary>
    /// A bitmask, following the LoadcellPolarities description in IMachineStatusParameter: a bit
    /// set to 1 marks a reversed loadcell, and 0 marks a normal one.
    /// </summary>
    void SendLoadcellsPolarities(ushort loadcellsPolarities);
    /// <summary>
    /// The only method that takes a connection, so the caller picks which controller link receives
    /// the address.
    /// </summary>
    void SendMerlinAddress(ushort merlinAddress, IDeviceConnection controller);
    void SendPTOShaftPPR(int PTOShaftPPR);
    void SendWheelSpeedPPR(int wheelSpeedPPR);
    void SendWheelRadius(int wheelRadius);
    
}
