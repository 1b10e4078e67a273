/*
 * Holds the machine control settings as one calibration parameter plus many numeric parameters,
 * registers them all in the container's Parameters list, and turns typed values from callers into
 * bytes or decimals for them. Each Send or Set method follows the same order: pick the parameter,
 * store the new value with SetValue, then hand that parameter to FireParameterReadyToSendEvent,
 * or, for the address setting, to FireParameterReadyToSendEventController with a connection the
 * caller gives. The container is built with PollingPriority.None and RequestUpdate false, and no
 * method in this class reads a value back; it only writes. Encodings differ per setting: some go
 * through ControllerValueFormatter.RoundDoubleToUInt10ths, some truncate a double to uint, others
 * pass int, ushort, short or bool bytes, and two pass a decimal.
 */
using Common.Tools;
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;
using TormeVan.Common;

namespace TormeVan.Parameters.MachineControl
{
    public class MachineControlParameterContainer : ParameterContainer, IMachineControlParameter
    {
        /// <summary>
        /// Carries the raw struct bytes of AngleCalibrationData; every other field below is a
        /// NumericParameter bound to one setting.
        /// </summary>
        private readonly MachineControlParameter _machineControlParameter;
        private readonly NumericParameter _autoControlDisabledParameter;
        private readonly NumericParameter _augerFoldReverseParameter;
        private readonly NumericParameter _augerGateReverseParameter;
        private readonly NumericParameter _augerPivotReverseParameter;
        private readonly NumericParameter _augerSpoutZReverseParameter;
        private readonly NumericParameter _augerSpoutZHardStopMinParameter;
        private readonly NumericParameter _augerSpoutZHardStopMaxParameter;

        /// <summary>
        /// Declared short so BitConverter.GetBytes yields two bytes for each hard stop; this pair
        /// is what SendResetSpoutZHardstops writes back.
        /// </summary>
        private const short MIN_HS_ANGLE = 0;
        private const short MAX_HS_ANGLE = 3600;

        /// <summary>
        /// The only two addresses SendMerlinAddress will store; declared ushort so they compare
        /// directly with its argument.
        /// </summary>
        private const ushort MERLIN_1 = 0xB5;
        private const ushort MERLIN_2 = 0xB6;

        private readonly NumericParameter _augerGateMaxDutyCycleParameter;
        private readonly NumericParameter _augerMaxGateOpenParameter;
        private readonly NumericParameter _augerPivotMinStopParameter;
        private readonly NumericParameter _augerPivotHomeParameter;
        private readonly NumericParameter _augerPivotAutoUpParameter;
        private readonly NumericParameter _augerPivotMaxDutyCycleParameter;
        private readonly NumericParameter _augerXMaxDutyCycleParameter;
        private readonly NumericParameter _augerZMaxDutyCycleParameter;
        private readonly NumericParameter _augerFoldMinDutyCycleParameter;
        private readonly NumericParameter _augerFoldMaxDutyCycleParameter;
        private readonly NumericParameter _augerFoldSealDutyCycleParameter;
        private readonly NumericParameter _augerUnfoldSealDutyCycleParameter;
        private readonly NumericParameter _augerSpoutzHomeDutyCycleParameter;
        private readonly NumericParameter _displaytUnit;
        private readonly NumericParameter _displayResolution;
        private readonly NumericParameter _displayType;
        private readonly NumericParameter _emaAlpha;
        private readonly NumericParameter _zeroPointValue;
        private readonly NumericParameter _SteerLockModeParameter;
        private readonly NumericParameter _manualUnloadControl;
        private readonly NumericParameter _autoLockThreshold;
        private readonly NumericParameter _loadcellsPolarities;
        private readonly NumericParameter _merlinAddress;
        private readonly NumericParameter _wheelSpeedPPRParameter;
        private readonly NumericParameter _PTOShaftPPRParameter;
        private readonly NumericParameter _wheelRadiusParameter;
        private readonly NumericParameter _wheelDirectionEmaAlphaParameter;
        private readonly NumericParameter _minimumGateCloseWheelSpeedParameter;
        private readonly NumericParameter _spoutActiveFoldPositionParameter;

        /// <summary>
        /// Takes every parameter ready-made from the caller and keeps no defaults of its own;
        /// nothing here checks the arguments for null.
        /// </summary>
        public MachineControlParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, MachineControlParameter machineControlParameter,
            NumericParameter autoControlDisabledParameter, NumericParameter augerFoldReverseParameter,
            NumericParameter augerGateReverseParameter, NumericParameter augerPivotReverseParameter,
            NumericParameter augerSpoutZReverseParameter, NumericParameter augerSpoutZHardStopMinParameter,
            NumericParameter augerSpoutZHardStopMaxParameter, NumericParameter augerGateMaxDutyCycleParameter,
            NumericParameter augerMaxGateOpenParameter, NumericParameter augerPivotMinStopParameter,
            NumericParameter augerPivotHomeParameter, NumericParameter augerPivotMaxDutyCycleParameter,
            NumericParameter augerPivotAutoUpParameter, NumericParameter augerXMaxDutyCycleParameter,
            NumericParameter augerZMaxDutyCycleParameter, NumericParameter augerFoldMinDutyCycleParameter,
            NumericParameter augerFoldMaxDutyCycleParameter, NumericParameter augerFoldSealDutyCycleParameter,
            NumericParameter augerUnfoldSealDutyCycleParameter, NumericParameter augerSpoutzHomeDutyCycleParameter,
            NumericParameter displayUnit, NumericParameter displayResolution, NumericParameter displayType,
            NumericParameter emaAlpha, NumericParameter zeroPointValue, NumericParameter SteerLockModeParameter,
            NumericParameter manualUnloadControl, NumericParameter autoLockThreshold,
            NumericParameter loadcellsPolarities, NumericParameter merlinAddress, NumericParameter wheelSpeedPPRParameter,
            NumericParameter PTOShaftPPRParameter, NumericParameter wheelRadiusParameter,
            NumericParameter wheelDirectionEmaAlphaParameter, NumericParameter minimumGateCloseWheelSpeedParameter,
            NumericParameter spoutActiveFoldPositionParameter) : base(device, deviceConnection, PollingPriority.None)
        {
            _machineControlParameter = machineControlParameter;
            _autoControlDisabledParameter = autoControlDisabledParameter;
            _augerFoldReverseParameter = augerFoldReverseParameter;
            _augerGateReverseParameter = augerGateReverseParameter;
            _augerPivotReverseParameter = augerPivotReverseParameter;
            _augerSpoutZReverseParameter = augerSpoutZReverseParameter;
            _augerSpoutZHardStopMinParameter = augerSpoutZHardStopMinParameter;
            _augerSpoutZHardStopMaxParameter = augerSpoutZHardStopMaxParameter;
            _augerGateMaxDutyCycleParameter = augerGateMaxDutyCycleParameter;
            _augerMaxGateOpenParameter = augerMaxGateOpenParameter;
            _augerPivotMinStopParameter = augerPivotMinStopParameter;
            _augerPivotHomeParameter = augerPivotHomeParameter;
            _augerPivotMaxDutyCycleParameter = augerPivotMaxDutyCycleParameter;
            _augerPivotAutoUpParameter = augerPivotAutoUpParameter;
            _augerXMaxDutyCycleParameter = augerXMaxDutyCycleParameter;
            _augerZMaxDutyCycleParameter = augerZMaxDutyCycleParameter;
            _augerFoldMinDutyCycleParameter = augerFoldMinDutyCycleParameter;
            _augerFoldMaxDutyCycleParameter = augerFoldMaxDutyCycleParameter;
            _augerFoldSealDutyCycleParameter = augerFoldSealDutyCycleParameter;
            _augerUnfoldSealDutyCycleParameter = augerUnfoldSealDutyCycleParameter;
            _augerSpoutzHomeDutyCycleParameter = augerSpoutzHomeDutyCycleParameter;
            _displaytUnit = displayUnit;
            _displayResolution = displayResolution;
            _displayType = displayType;
            _emaAlpha = emaAlpha;
            _zeroPointValue = zeroPointValue;
            _SteerLockModeParameter = SteerLockModeParameter;
            _manualUnloadControl = manualUnloadControl;
            _autoLockThreshold = autoLockThreshold;
            _loadcellsPolarities = loadcellsPolarities;
            _merlinAddress = merlinAddress;
            _wheelSpeedPPRParameter = wheelSpeedPPRParameter;
            _PTOShaftPPRParameter = PTOShaftPPRParameter;
            _wheelRadiusParameter = wheelRadiusParameter;
            _wheelDirectionEmaAlphaParameter = wheelDirectionEmaAlphaParameter;
            _minimumGateCloseWheelSpeedParameter = minimumGateCloseWheelSpeedParameter;
            _spoutActiveFoldPositionParameter = spoutActiveFoldPositionParameter;

            // The Parameters list gets its entries in this order; it follows the field order
            // except that pivot auto up is added before pivot max duty cycle.
            Parameters.Add(_machineControlParameter);
            Parameters.Add(_autoControlDisabledParameter);
            Parameters.Add(_augerFoldReverseParameter);
            Parameters.Add(_augerGateReverseParameter);
            Parameters.Add(_augerPivotReverseParameter);
            Parameters.Add(_augerSpoutZReverseParameter);
            Parameters.Add(_augerSpoutZHardStopMinParameter);
            Parameters.Add(_augerSpoutZHardStopMaxParameter);
            Parameters.Add(_augerGateMaxDutyCycleParameter);
            Parameters.Add(_augerMaxGateOpenParameter);
            Parameters.Add(_augerPivotMinStopParameter);
            Parameters.Add(_augerPivotHomeParameter);
            Parameters.Add(_augerPivotAutoUpParameter);
            Parameters.Add(_augerPivotMaxDutyCycleParameter);
            Parameters.Add(_augerXMaxDutyCycleParameter);
            Parameters.Add(_augerZMaxDutyCycleParameter);
            Parameters.Add(_augerFoldMinDutyCycleParameter);
            Parameters.Add(_augerFoldMaxDutyCycleParameter);
            Parameters.Add(_augerFoldSealDutyCycleParameter);
            Parameters.Add(_augerUnfoldSealDutyCycleParameter);
            Parameters.Add(_augerSpoutzHomeDutyCycleParameter);
            Parameters.Add(_displaytUnit);
            Parameters.Add(_displayResolution);
            Parameters.Add(_displayType);
            Parameters.Add(_emaAlpha);
            Parameters.Add(_zeroPointValue);
            Parameters.Add(_SteerLockModeParameter);
            Parameters.Add(_manualUnloadControl);
            Parameters.Add(_autoLockThreshold);
            Parameters.Add(_loadcellsPolarities);
            Parameters.Add(_merlinAddress);
            Parameters.Add(_wheelSpeedPPRParameter);
            Parameters.Add(_PTOShaftPPRParameter);
            Parameters.Add(_wheelRadiusParameter);
            Parameters.Add(_wheelDirectionEmaAlphaParameter);
            Parameters.Add(_minimumGateCloseWheelSpeedParameter);
            Parameters.Add(_spoutActiveFoldPositionParameter);

            // Unlike the logging container, no update is requested at construction, and nothing in
            // this class sets the flag later.
            RequestUpdate = false;
            ContainerType = ContainerId.MachineControl;
        }

        /// <summary>
        /// Serialises the whole calibration structure with ByteStructConvert.StructureToByteArray
        /// and sends it as the single value of the machine control parameter, so the bytes follow
        /// the layout of the AngleCalibrationData struct.
        /// </summary>
        public void SendAngleCalibration(AngleCalibrationData angleCalibrationData)
        {
            var angleCalibrationDataBytes = ByteStructConvert.StructureToByteArray(angleCalibrationData);

            _machineControlParameter.SetValue(angleCalibrationDataBytes);
            FireParameterReadyToSendEvent(_machineControlParameter);
        }

        public void SendReverseSetting(SensorReverseData reverseSettingData)
        {
            NumericParameter parameterToSend;

            // Maps the sensor to one of four reverse parameters; any other AngleSensor value
            // throws ArgumentException before any parameter is changed or any event fired.
            switch (reverseSettingData.Sensor)
            {
                case AngleSensor.AugerFold:
                    parameterToSend = _augerFoldReverseParameter;
                    break;
                case AngleSensor.AugerGate:
                    parameterToSend = _augerGateReverseParameter;
                    break;
                case AngleSensor.AugerPivot:
                    parameterToSend = _augerPivotReverseParameter;
                    break;
                case AngleSensor.AugerSpoutZ:
                    parameterToSend = _augerSpoutZReverseParameter;
                    break;

                default:
                    throw new ArgumentException($"Invalid AngleSensor enum value {reverseSettingData.Sensor}", nameof(reverseSettingData));
            }

            // BitConverter picks its overload from the type of SensorReversed, so that type sets
            // how many bytes go out.
            parameterToSend.SetValue(BitConverter.GetBytes(reverseSettingData.SensorReversed));
            this.FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SetAutomaticControlDisabled(bool disable_auto_controls)
        {
            // BitConverter.GetBytes on a bool gives one byte, so true becomes {1} and false
            // becomes {0}.
            var bytes = BitConverter.GetBytes(disable_auto_controls);
            _autoControlDisabledParameter.SetValue(bytes);
            FireParameterReadyToSendEvent(_autoControlDisabledParameter);
        }

        /// <summary>
        /// Puts both spout Z hard stops back to MIN_HS_ANGLE and MAX_HS_ANGLE; both values are
        /// stored before either parameter is passed on, min before max.
        /// </summary>
        public void SendResetSpoutZHardstops()
        {
            _augerSpoutZHardStopMinParameter.SetValue(BitConverter.GetBytes(MIN_HS_ANGLE));
            // As a short, 3600 is 0x0E10, so on a little-endian machine the max stop goes out as
            // the two bytes {0x10, 0x0E}.
            _augerSpoutZHardStopMaxParameter.SetValue(BitConverter.GetBytes(MAX_HS_ANGLE));

            FireParameterReadyToSendEvent(_augerSpoutZHardStopMinParameter);
            FireParameterReadyToSendEvent(_augerSpoutZHardStopMaxParameter);
        }

        public void SendAugerGateMaxDutyCycle(double maxDutyCycle)
        {
            var parameterToSend = _augerGateMaxDutyCycleParameter;
            // The value goes through ControllerValueFormatter.RoundDoubleToUInt10ths, and
            // BitConverter then picks its overload from that method's return type; the pivot max,
            // gate open, pivot stop, pivot home, fold max, fold min and spout Z home senders use
            // the same pattern.
            var valueToSend = ControllerValueFormatter.RoundDoubleToUInt10ths(maxDutyCycle);

            parameterToSend.SetValue(BitConverter.GetBytes(valueToSend));
            FireParameterReadyToSendEvent(parameterToSend);
        }
        public void SendAugerPivotMaxDutyCycle(double maxDutyCycle)
        {
            var parameterToSend = _augerPivotMaxDutyCycleParameter;
            var valueToSend = ControllerValueFormatter.RoundDoubleToUInt10ths(maxDutyCycle);

            parameterToSend.SetValue(BitConverter.GetBytes(valueToSend));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendAugerGateMaxOpen(double maxOpen)
        {
            var parameterToSend = _augerMaxGateOpenParameter;
            var valueToSend = ControllerValueFormatter.RoundDoubleToUInt10ths(maxOpen);

            parameterToSend.SetValue(BitConverter.GetBytes(valueToSend));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendAugerPivotMinStop(double minStop)
        {
            var parameterToSend = _augerPivotMinStopParameter;
            var valueToSend = ControllerValueFormatter.RoundDoubleToUInt10ths(minStop);

            parameterToSend.SetValue(BitConverter.GetBytes(valueToSend));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendAugerPivotHome(double home)
        {
            var parameterToSend = _augerPivotHomeParameter;
            var valueToSend = ControllerValueFormatter.RoundDoubleToUInt10ths(home);

            parameterToSend.SetValue(BitConverter.GetBytes(valueToSend));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendAugerPivotAutoUp(bool augerPivotAutoUp)
        {
            // One byte, 1 for true and 0 for false, as for the automatic control flag.
            var bytes = BitConverter.GetBytes(augerPivotAutoUp);
            _augerPivotAutoUpParameter.SetValue(bytes);
            FireParameterReadyToSendEvent(_augerPivotAutoUpParameter);
        }

        public void SendAugerXMaxDutyCycle(double maxDutyCycle)
        {
            var parameterToSend = _augerXMaxDutyCycleParameter;

            parameterToSend.SetValue(BitConverter.GetBytes((uint)maxDutyCycle));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendAugerZMaxDutyCycle(double maxDutyCycle)
        {
            var parameterToSend = _augerZMaxDutyCycleParameter;

            // Same truncating cast as the X duty cycle, so 12.5 goes out as 12.
            parameterToSend.SetValue(BitConverter.GetBytes((uint)maxDutyCycle));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendAugerFoldMaxDutyCycle(double maxDutyCycle)
        {
            var parameterToSend = _augerFoldMaxDutyCycleParameter;
            var valueToSend = ControllerValueFormatter.RoundDoubleToUInt10ths(maxDutyCycle);

            parameterToSend.SetValue(BitConverter.GetBytes(valueToSend));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendAugerFoldMinDutyCycle(double minDutyCycle)
        {
            var param1 = _augerFoldMinDutyCycleParameter;
            var param2 = _augerFoldSealDutyCycleParameter;
            var param3 = _augerUnfoldSealDutyCycleParameter;
            // One rounded value is written to three parameters, the fold minimum and both seal
            // duty cycles, so this method leaves all three equal; all are stored before any is
            // passed on, in this order.
            var valueToSend = ControllerValueFormatter.RoundDoubleToUInt10ths(minDutyCycle);

            param1.SetValue(BitConverter.GetBytes(valueToSend));
            param2.SetValue(BitConverter.GetBytes(valueToSend));
            param3.SetValue(BitConverter.GetBytes(valueToSend));

            FireParameterReadyToSendEvent(param1);
            FireParameterReadyToSendEvent(param2);
            FireParameterReadyToSendEvent(param3);
        }

        public void SendAugerSpoutzHomeDutyCycle(double homeDutyCycle)
        {
            var parameterToSend = _augerSpoutzHomeDutyCycleParameter;
            var valueToSend = ControllerValueFormatter.RoundDoubleToUInt10ths(homeDutyCycle);

            parameterToSend.SetValue(BitConverter.GetBytes(valueToSend));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendSteerLockMode(SteerLockMode SteerLockMode)
        {
            var parameterToSend = _SteerLockModeParameter;
            // The enum is cast to uint, so its numeric value always goes out as four bytes
            // whatever the enum's underlying type.
            parameterToSend.SetValue(BitConverter.GetBytes((uint)SteerLockMode));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendDisplaytUnit(int displayUnit)
        {
            var parameterToSend = _displaytUnit;
            // An int always gives four bytes; the display resolution, display type, EMA alpha,
            // zero point, wheel speed PPR, PTO shaft PPR and wheel radius senders use this same
            // encoding.
            parameterToSend.SetValue(BitConverter.GetBytes(displayUnit));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendDisplayResolution(int displayResolution)
        {
            var parameterToSend = _displayResolution;
            parameterToSend.SetValue(BitConverter.GetBytes(displayResolution));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendDisplayType(int displayType)
        {
            var parameterToSend = _displayType;
            parameterToSend.SetValue(BitConverter.GetBytes(displayType));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendEmaAlpha(int emaAlpha)
        {
            var parameterToSend = _emaAlpha;
            // Takes an integer as it is, with no scaling, unlike SendWheelDirectionEmaAlpha, which
            // scales a double.
            parameterToSend.SetValue(BitConverter.GetBytes(emaAlpha));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendZeroPointValue(int zeroPointValue)
        {
            var parameterToSend = _zeroPointValue;
            parameterToSend.SetValue(BitConverter.GetBytes(zeroPointValue));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendWheelDirectionEmaAlpha(double wheelDirectionEmaAlphaParameter)
        {
            var parameterToSend = _wheelDirectionEmaAlphaParameter;
            // Dividing by .001 scales the double, so 0.25 becomes about 250; Convert.ToInt32
            // rounds to the nearest integer, taking ties to even, which absorbs small floating
            // error from the division, and it throws OverflowException when the result falls
            // outside int. The result is passed as a decimal rather than as bytes.
            parameterToSend.SetValue((decimal)Convert.ToInt32(wheelDirectionEmaAlphaParameter / .001));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendManualUnloadControl(ManualUnloadControl manualUnloadControl)
        {
            var parameterToSend = _manualUnloadControl;
            // Cast to uint like the steer lock mode, so the enum's number goes out as four bytes.
            parameterToSend.SetValue(BitConverter.GetBytes((uint)manualUnloadControl));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendLoadcellsPolarities(ushort loadcellsPolarities)
        {
            var parameterToSend = _loadcellsPolarities;
            // A ushort gives two bytes, so 0x0003 goes out as {0x03, 0x00} on a little-endian
            // machine.
            parameterToSend.SetValue(BitConverter.GetBytes(loadcellsPolarities));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendMerlinAddress(ushort merlinAddress, IDeviceConnection controller)
        {
            // Only MERLIN_1 and MERLIN_2 are stored, as decimals; for any other address neither
            // branch runs, the parameter keeps whatever value it held, and it is still passed on.
            var parameterToSend = _merlinAddress;

            if (merlinAddress == MERLIN_1)
            {
                parameterToSend.SetValue((decimal)MERLIN_1);
            }
            else if(merlinAddress == MERLIN_2)
            {
                parameterToSend.SetValue((decimal)MERLIN_2);
            }
            // The caller's connection goes with the parameter through
            // FireParameterReadyToSendEventController, unlike every other sender here, which uses
            // FireParameterReadyToSendEvent.
            FireParameterReadyToSendEventController(parameterToSend, controller);
        }

        public void SendWheelSpeedPPR(int wheelSpeedPPR)
        {
            var parameterToSend = _wheelSpeedPPRParameter;
            parameterToSend.SetValue(BitConverter.GetBytes(wheelSpeedPPR));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendPTOShaftPPR(int ptoShaftPpr)
        {
            var parameterToSend = _PTOShaftPPRParameter;
            parameterToSend.SetValue(BitConverter.GetBytes(ptoShaftPpr));
            FireParameterReadyToSendEvent(parameterToSend);
        }

        public void SendWheelRadius(int wheelRadius)
        {
            var parameterToSend = _wheelRadiusParameter;
            parameterToSend.SetValue(BitConverter.GetBytes(wheelRadius));
            FireParameterReadyToSendEvent(parameterToSend);
        }
    }
}
