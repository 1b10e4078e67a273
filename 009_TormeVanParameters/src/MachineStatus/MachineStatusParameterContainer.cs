/*
 * Gathers the machine status block and thirteen numeric controller parameters into one container
 * and turns their raw values into scaled, bindable properties. The constructor registers every
 * parameter in the base Parameters collection and subscribes to its ValueUpdated event. Each
 * handler reads the sender's value, scales it and assigns a property whose setter calls
 * FirePropertyChangedEvent. Most setters notify only on a real change, and AutoControlsDisabled
 * also notifies its derived label color and text. On the outbound side, SendAutoLockThreshold
 * writes a new value into its parameter and raises the ready-to-send event, and IsReceivingUpdates
 * checks how recently the status block arrived.
 */
using System;
using System.Drawing;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Parameters.MachineStatus
{
    internal class MachineStatusParameterContainer : ParameterContainer, IMachineStatusParameter
    {
        private const int RECEIVING_UPDATES_TIMEOUT_MS = 1000; // valid for up to 1 second after receiving an update
        /// <summary>
        /// Odometer, wheel speed and PTO speed arrive as integers in tenths and are multiplied by
        /// this factor; for example, a raw 150 becomes about 15.
        /// </summary>
        private const double VALUE_SCALE = .1;
        /// <summary>
        /// These two strings are returned by AutoControlDisabledText, depending on
        /// _autoControlsDisabled.
        /// </summary>
        private const string DISABLED = "Disabled";
        private const string ENABLED = "Enabled";
        private double _wheelSpeedKPH;
        private double _wheelDirectionFiltered;
        private double _ptoSpeed;
        private double _odometerReadingKM;
        private bool _gpsOnlineStatus;
        private HarnessLayout _harnessLayout;
        private bool _autoControlsDisabled;
        private NandTestResult _nandTestResult;
        private MasterDataInitializeState _masterDataInitializeState;
        private ControllerRestoreState _restoreFilesPushedState;
        private bool _wheelDirectionIsForward;
        private bool _wheelDirectionRaw;
        private SteerLockMode _SteerLockMode;
        private SteerLockSmState _SteerLockSmState;
        private bool _autoFoldFail;
        private bool _moistureSensorOnlineStatus;

        /// <summary>
        /// This is the only parameter whose handler reads a decoded structure and not a single
        /// number, and IsReceivingUpdates uses its receive timestamp.
        /// </summary>
        private MachineStatusParameter _machineStatusParameter;
        private NumericParameter _autoControlDisabledParameter;
        private NumericParameter _autoLockThresholdParameter;
        private NumericParameter _displayUnitParameter;
        private NumericParameter _displayRoundingParameter;
        private NumericParameter _displayTypeParameter;
        private NumericParameter _cropMoistureParameter;
        private NumericParameter _cropTemperatureParameter;
        private NumericParameter _emaAlpha1000thsParameter;
        private NumericParameter _zeroPointValueParameter;
        private NumericParameter _loadcellPolaritiesParameter;
        private NumericParameter _wheelDirectionEmaAlphaParameter;
        private NumericParameter _minimumGateCloseWheelSpeedParameter;
        private NumericParameter _spoutActiveFoldPositionParameter;

        /// <summary>
        /// These two colors are chosen by AutoControlDisabledLabelColor: the gray text color while
        /// auto controls are enabled, red while they are disabled.
        /// </summary>
        private static readonly Color RED = EColors.Red;
        private static readonly Color TEXT = EColors.DarkerGray;

        /// <summary>
        /// These fields back the scaled or converted values set by the ValueUpdated handlers. The
        /// loadcell flags are derived from the bits of _loadcellPolarities.
        /// </summary>
        private double _autoLockThreshold;
        private double _wheelDirectionEmaAlpha;
        private double _minimumGateCloseWheelSpeed;
        private double _spoutActiveFoldPosition;
        private ushort _displayUnit;
        private ushort _displayRounding;
        private ushort _displayType;
        private double _cropMoisture;
        private double _cropTemperature;
        private uint _emaAlpha1000ths;
        private int _zeroPointValue;
        private ushort _loadcellPolarities;
        private bool _loadcell1Reversed;
        private bool _loadcell2Reversed;
        private bool _loadcell3Reversed;
        private bool _loadcell4Reversed;
        private bool _loadcell5Reversed;

        /// <summary>
        /// Unlike the public setters further down, this private setter and the three after it raise
        /// the change event on every assignment, even when the value is the same.
        /// </summary>
        public double AutoLockThreshold
        {
            get => _autoLockThreshold;
            private set
            {
                _autoLockThreshold = value;
                FirePropertyChangedEvent(nameof(AutoLockThreshold));
            }
        }

        public double WheelDirectionEmaAlpha
        {
            get => _wheelDirectionEmaAlpha;
            private set
            {
                _wheelDirectionEmaAlpha = value;
                FirePropertyChangedEvent(nameof(WheelDirectionEmaAlpha));
            }
        }

        public double MinimumGateCloseWheelSpeed
        {
            get => _minimumGateCloseWheelSpeed;
            private set
            {
                _minimumGateCloseWheelSpeed = value;
                FirePropertyChangedEvent(nameof(MinimumGateCloseWheelSpeed));
            }
        }

        public double SpoutActiveFoldPosition
        {
            get => _spoutActiveFoldPosition;
            private set
            {
                _spoutActiveFoldPosition = value;
                FirePropertyChangedEvent(nameof(SpoutActiveFoldPosition));
            }
        }

        public event EventHandler<MasterDataInitializeState> MasterDataInitializeStateChanged;

        /// <summary>
        /// Each parameter is stored, added to Parameters and given a handler, so the container is
        /// the single place that turns controller values into properties. The base is created with
        /// PollingPriority.High.
        /// </summary>
        public MachineStatusParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection,
            NumericParameter autoControlDisabledParameter, MachineStatusParameter machineStatusParameter, NumericParameter autoLockThresholdParameter,
            NumericParameter displayUnitParameter, NumericParameter displayRoundingParameter, NumericParameter displayTypeParameter,
            NumericParameter cropMoistureParameter, NumericParameter cropTemperatureParameter, NumericParameter emaAlpha1000thsParameter,
            NumericParameter zeroPointValueParameter, NumericParameter loadcellPolaritiesParameter, NumericParameter wheelDirectionEmaAlphaParameter,
            NumericParameter minimumGateCloseWheelSpeedParameter, NumericParameter spoutActiveFoldPositionParameter) : base(device, deviceConnection, PollingPriority.High)
        {
            _machineStatusParameter = machineStatusParameter;
            _autoControlDisabledParameter = autoControlDisabledParameter;
            _autoLockThresholdParameter = autoLockThresholdParameter;
            _displayUnitParameter = displayUnitParameter;
            _displayRoundingParameter = displayRoundingParameter;
            _displayTypeParameter = displayTypeParameter;
            _cropMoistureParameter = cropMoistureParameter;
            _cropTemperatureParameter = cropTemperatureParameter;
            _emaAlpha1000thsParameter = emaAlpha1000thsParameter;
            _zeroPointValueParameter = zeroPointValueParameter;
            _loadcellPolaritiesParameter = loadcellPolaritiesParameter;
            _wheelDirectionEmaAlphaParameter = wheelDirectionEmaAlphaParameter;
            _minimumGateCloseWheelSpeedParameter = minimumGateCloseWheelSpeedParameter;
            _spoutActiveFoldPositionParameter = spoutActiveFoldPositionParameter;

            // Parameters, inherited from the base class, receives all fourteen parameters in
            // constructor-argument order.
            Parameters.Add(_machineStatusParameter);
            Parameters.Add(_autoControlDisabledParameter);
            Parameters.Add(_autoLockThresholdParameter);
            Parameters.Add(_displayUnitParameter);
            Parameters.Add(_displayRoundingParameter);
            Parameters.Add(_displayTypeParameter);
            Parameters.Add(_cropMoistureParameter);
            Parameters.Add(_cropTemperatureParameter);
            Parameters.Add(_emaAlpha1000thsParameter);
            Parameters.Add(_zeroPointValueParameter);
            Parameters.Add(_loadcellPolaritiesParameter);
            Parameters.Add(_wheelDirectionEmaAlphaParameter);
            Parameters.Add(_minimumGateCloseWheelSpeedParameter);
            Parameters.Add(_spoutActiveFoldPositionParameter);

            // Handlers are attached only after every field is assigned. This matters because
            // several handlers read the fields directly, for example
            // _autoControlDisabledParameter.
            _machineStatusParameter.ValueUpdated += _machineStatusParameter_ValueUpdated;
            _autoControlDisabledParameter.ValueUpdated += _autoControlDisabledParameter_ValueUpdated;
            _autoLockThresholdParameter.ValueUpdated += _autoLockThresholdParameter_ValueUpdated;
            _displayUnitParameter.ValueUpdated += _displayUnitParameter_ValueUpdated;
            _displayRoundingParameter.ValueUpdated += _displayRoundingParameter_ValueUpdated;
            _displayTypeParameter.ValueUpdated += _displayTypeParameter_ValueUpdated;
            _cropMoistureParameter.ValueUpdated += _cropMoistureParameter_ValueUpdated;
            _cropTemperatureParameter.ValueUpdated += _cropTemperatureParameter_ValueUpdated;
            _emaAlpha1000thsParameter.ValueUpdated += _emaALpha1000thsParameter_ValueUpdated;
            _zeroPointValueParameter.ValueUpdated += _zeroPointValueParameter_ValueUpdated;
            _loadcellPolaritiesParameter.ValueUpdated += _loadcellPolaritiesParameter_ValueUpdated;
            _wheelDirectionEmaAlphaParameter.ValueUpdated += _wheelDirectionEmaAlphaParameter_ValueUpdated;
            _minimumGateCloseWheelSpeedParameter.ValueUpdated += _minimumGateCloseWheelSpeedParameter_ValueUpdated;
            _spoutActiveFoldPositionParameter.ValueUpdated += _spoutActiveFoldPositionParameter_ValueUpdated;

            // RequestUpdate is set and ContainerType is tagged as MachineStatus after all
            // parameters and handlers are in place.
            RequestUpdate = true;
            ContainerType = ContainerId.MachineStatus;
        }

        /// <summary>
        /// The value is held in tenths: a raw 35 gives an AutoLockThreshold of 3.5. The sender is
        /// cast to NumericParameter, so this handler must only be attached to such a parameter.
        /// </summary>
        private void _autoLockThresholdParameter_ValueUpdated(object sender, uint e)
        {
            AutoLockThreshold = Convert.ToDouble(((NumericParameter)sender).Value) / 10;
        }

        /// <summary>
        /// The value is held in thousandths: a raw 250 gives a WheelDirectionEmaAlpha of 0.25.
        /// </summary>
        private void _wheelDirectionEmaAlphaParameter_ValueUpdated(object sender, uint e)
        {
            WheelDirectionEmaAlpha = Convert.ToDouble(((NumericParameter)sender).Value) / 1000;
        }

        /// <summary>
        /// Tenths again: a raw 20 gives a MinimumGateCloseWheelSpeed of 2.
        /// </summary>
        private void _minimumGateCloseWheelSpeedParameter_ValueUpdated(object sender, uint e)
        {
            MinimumGateCloseWheelSpeed = Convert.ToDouble(((NumericParameter)sender).Value) / 10;
        }

        /// <summary>
        /// Tenths: a raw 455 gives a SpoutActiveFoldPosition of 45.5.
        /// </summary>
        private void _spoutActiveFoldPositionParameter_ValueUpdated(object sender, uint e)
        {
            SpoutActiveFoldPosition = Convert.ToDouble(((NumericParameter)sender).Value) / 10;
        }

        /// <summary>
        /// Only byte 0 of the parameter's raw bytes is read. BitConverter.ToBoolean returns true
        /// for any nonzero byte, so 0x00 means enabled and 0x01 or 0xFF means disabled.
        /// </summary>
        private void _autoControlDisabledParameter_ValueUpdated(object sender, uint e)
        {
            AutoControlsDisabled = BitConverter.ToBoolean(_autoControlDisabledParameter.GetBytes(), 0);
        }

        /// <summary>
        /// Copies every field of the decoded status structure into its property. Because each
        /// setter notifies only on change, one update can raise anywhere from none to many
        /// PropertyChanged events, and it can also raise MasterDataInitializeStateChanged.
        /// </summary>
        private void _machineStatusParameter_ValueUpdated(object sender, uint e)
        {
            // The sender is cast to MachineStatusParameter, so this handler only works when it is
            // attached to _machineStatusParameter.
            MachineStatusRawReadings raw = ((MachineStatusParameter)sender).RawReadings;

            OdometerReadingKM = VALUE_SCALE * raw.OdometerReadingKm;
            WheelSpeedKPH = VALUE_SCALE * raw.WheelSpeedKph;
            PTOSpeed = VALUE_SCALE * raw.PtoSpeed;
            // Convert.ToBoolean maps a numeric field to true when it is nonzero and to false when
            // it is zero. The same rule applies to the other flag fields below.
            GPSOnlineStatus = Convert.ToBoolean(raw.GpsOnlineStatus);
            HarnessLayout = raw.HarnessLayout;
            NandTestResult = raw.NandTestResult;
            MasterDataInitializeState = raw.MasterDataInitializeState;
            RestoreFilesPushedState = raw.RestoreFilesPushedState;
            WheelDirectionIsForward = Convert.ToBoolean(raw.WheelDirectionIsForward);
            // Unlike the speed and odometer fields, the filtered wheel direction is copied without
            // scaling.
            WheelDirectionFiltered = raw.WheelDirectionFiltered;
            WheelDirectionRaw = Convert.ToBoolean(raw.WheelDirectionRaw);
            SteerLockMode = raw.SteerLockMode;
            SteerLockSmState = raw.SteerLockSmState;
            AutoFoldFail = Convert.ToBoolean(raw.AutoFoldFail);
            MoistureSensorOnlineStatus = Convert.ToBoolean(raw.MoistureSensorOnlineStatus);
        }

        private void _displayUnitParameter_ValueUpdated(object sender, uint e)
        {
            // Display settings are taken as raw integers without scaling. Convert.ToUInt16 throws
            // OverflowException for a value below 0 or above 65535.
            DisplayUnits = Convert.ToUInt16(((NumericParameter)sender).Value);
        }

        private void _displayRoundingParameter_ValueUpdated(object sender, uint e)
        {
            DisplayRounding = Convert.ToUInt16(((NumericParameter)sender).Value);
        }

        private void _displayTypeParameter_ValueUpdated(object sender, uint e)
        {
            DisplayType = Convert.ToUInt16(((NumericParameter)sender).Value);
        }

        private void _cropMoistureParameter_ValueUpdated(object sender, uint e)
        {
            // Tenths: a raw 125 gives a CropMoisture of 12.5, and a raw -50 in the next handler
            // gives a CropTemperature of -5.
            CropMoisture = Convert.ToDouble(((NumericParameter)sender).Value) / 10;
        }

        private void _cropTemperatureParameter_ValueUpdated(object sender, uint e)
        {
            CropTemperature = Convert.ToDouble(((NumericParameter)sender).Value) / 10;
        }

        private void _emaALpha1000thsParameter_ValueUpdated(object sender, uint e)
        {
            // The value is kept as an integer count of thousandths; it is not divided here, unlike
            // WheelDirectionEmaAlpha.
            EmaAlpha1000ths = Convert.ToUInt32(((NumericParameter)sender).Value);
        }

        private void _zeroPointValueParameter_ValueUpdated(object sender, uint e)
        {
            // The value is stored unscaled and signed; Convert.ToInt32 throws OverflowException if
            // the value falls outside the int range.
            ZeroPointValue = Convert.ToInt32(((NumericParameter)sender).Value);
        }

        /// <summary>
        /// Bits 0 to 4 each mark one loadcell as reversed, and higher bits are ignored. For
        /// example, 0b10101 (21) sets loadcells 1, 3 and 5 reversed and 2 and 4 normal. The flags
        /// are recomputed on every update, even when LoadcellPolarities itself did not change.
        /// </summary>
        private void _loadcellPolaritiesParameter_ValueUpdated(object sender, uint e)
        {
            LoadcellPolarities = Convert.ToUInt16(((NumericParameter)sender).Value);
            Loadcell1Reversed = (LoadcellPolarities & 0b0000000000000001) != 0;
            Loadcell2Reversed = (LoadcellPolarities & 0b0000000000000010) != 0;
            Loadcell3Reversed = (LoadcellPolarities & 0b0000000000000100) != 0;
            Loadcell4Reversed = (LoadcellPolarities & 0b0000000000001000) != 0;
            Loadcell5Reversed = (LoadcellPolarities & 0b0000000000010000) != 0;
        }

        /// <summary>
        /// This compares the local clock against the time the status block was last received. The
        /// test is strict: 999 ms ago gives true and 1000 ms gives false. A change of the local
        /// clock shifts the result.
        /// </summary>
        public bool IsReceivingUpdates()
        {
            return (DateTime.Now - _machineStatusParameter.LastUpdateMessageReceieved).TotalMilliseconds < RECEIVING_UPDATES_TIMEOUT_MS;
        }

        /// <summary>
        /// This public setter and those below return early when the new value equals the stored
        /// one, so PropertyChanged fires only on a real change. For doubles the comparison is exact
        /// equality.
        /// </summary>
        public double WheelSpeedKPH
        {
            get => _wheelSpeedKPH;
            set
            {
                if (_wheelSpeedKPH == value)
                    return;

                _wheelSpeedKPH = value;
                FirePropertyChangedEvent(nameof(WheelSpeedKPH));
            }
        }

        public double PTOSpeed
        {
            get => _ptoSpeed;
            set
            {
                if (_ptoSpeed == value)
                    return;

                _ptoSpeed = value;
                FirePropertyChangedEvent(nameof(PTOSpeed));
            }
        }

        public double OdometerReadingKM
        {
            get => _odometerReadingKM;
            set
            {
                if (_odometerReadingKM == value)
                    return;

                _odometerReadingKM = value;
                FirePropertyChangedEvent(nameof(OdometerReadingKM));
            }
        }

        /// <summary>
        /// true=ONLINE
        /// false=OFFLINE
        /// </summary>
        public bool GPSOnlineStatus
        {
            get => _gpsOnlineStatus;
            set
            {
                if (_gpsOnlineStatus == value)
                    return;

                _gpsOnlineStatus = value;
                FirePropertyChangedEvent(nameof(GPSOnlineStatus));
            }
        }

        public bool AutoFoldFail
        {
            get => _autoFoldFail;
            set
            {
                if (_autoFoldFail == value)
                    return;

                _autoFoldFail = value;
                FirePropertyChangedEvent(nameof(AutoFoldFail));
            }
        }


        public HarnessLayout HarnessLayout
        {
            get => _harnessLayout;
            set
            {
                if (_harnessLayout == value)
                    return;

                _harnessLayout = value;
                FirePropertyChangedEvent(nameof(HarnessLayout));
            }
        }

        public NandTestResult NandTestResult
        {
            get => _nandTestResult;
            set
            {
                if (_nandTestResult == value)
                    return;

                _nandTestResult = value;
                FirePropertyChangedEvent(nameof(NandTestResult));
            }
        }

        /// <summary>
        /// After the usual property notification, this setter also raises
        /// MasterDataInitializeStateChanged with the new state. Both fire only when the state
        /// differs from the previous one.
        /// </summary>
        public MasterDataInitializeState MasterDataInitializeState
        {
            get => _masterDataInitializeState;
            set
            {
                if (_masterDataInitializeState == value)
                    return;

                _masterDataInitializeState = value;
                FirePropertyChangedEvent(nameof(MasterDataInitializeState));
                MasterDataInitializeStateChanged?.Invoke(this, _masterDataInitializeState);
            }
        }

        public ControllerRestoreState RestoreFilesPushedState
        {
            get => _restoreFilesPushedState;
            set
            {
                if (_restoreFilesPushedState == value)
                    return;

                _restoreFilesPushedState = value;
                FirePropertyChangedEvent(nameof(RestoreFilesPushedState));
            }
        }

        /// <summary>
        /// AutoControlDisabledLabelColor and AutoControlDisabledText are computed from this field
        /// and have no setters of their own. This setter must therefore notify them too, or bound
        /// views would keep the old color and text.
        /// </summary>
        public bool AutoControlsDisabled
        {
            get => _autoControlsDisabled;
            set
            {
                if (_autoControlsDisabled == value)
                    return;

                _autoControlsDisabled = value;
                FirePropertyChangedEvent(nameof(AutoControlsDisabled));

                FirePropertyChangedEvent(nameof(AutoControlDisabledLabelColor));
                FirePropertyChangedEvent(nameof(AutoControlDisabledText));
            }
        }

        public bool WheelDirectionIsForward
        {
            get => _wheelDirectionIsForward;
            set
            {
                if (_wheelDirectionIsForward == value)
                {
                    return;
                }
                _wheelDirectionIsForward = value;
                FirePropertyChangedEvent(nameof(WheelDirectionIsForward));
            }
        }

        public double WheelDirectionFiltered
        {
            get => _wheelDirectionFiltered;
            set
            {
                if (_wheelDirectionFiltered == value)
                {
                    return;
                }
                _wheelDirectionFiltered = value;
                FirePropertyChangedEvent(nameof(WheelDirectionFiltered));
            }
        }

        public bool WheelDirectionRaw
        {
            get => _wheelDirectionRaw;
            set
            {
                if (_wheelDirectionRaw == value)
                {
                    return;
                }
                _wheelDirectionRaw = value;
                FirePropertyChangedEvent(nameof(WheelDirectionRaw));
            }
        }

        public SteerLockMode SteerLockMode
        {
            get => _SteerLockMode;
            set
            {
                if (_SteerLockMode == value) { return; }
                _SteerLockMode = value;
                FirePropertyChangedEvent(nameof(SteerLockMode));
            }
        }

        public SteerLockSmState SteerLockSmState
        {
            get => _SteerLockSmState;
            set
            {
                if (_SteerLockSmState == value) { return; }
                _SteerLockSmState = value;
                FirePropertyChangedEvent(nameof(SteerLockSmState));
            }
        }

        /// <summary>
        /// The double passes through ControllerValueFormatter.RoundDoubleToUInt10ths, and
        /// BitConverter turns the uint into four bytes in machine byte order. The parameter holds
        /// the new bytes before the ready-to-send event fires. AutoLockThreshold itself is not
        /// assigned here; only the ValueUpdated handler changes it.
        /// </summary>
        public void SendAutoLockThreshold(double autoLockThreshold)
        {
            var parameter = _autoLockThresholdParameter;
            uint valueToSend = ControllerValueFormatter.RoundDoubleToUInt10ths(autoLockThreshold);
            parameter.SetValue(BitConverter.GetBytes(valueToSend));

            FireParameterReadyToSendEvent(parameter);
        }

        /// <summary>
        /// This getter is derived from _autoControlsDisabled on every read and is refreshed in
        /// bindings only through the AutoControlsDisabled setter.
        /// </summary>
        public Color AutoControlDisabledLabelColor
        {
            get
            {
                if (!_autoControlsDisabled)
                    return TEXT;

                return RED;
            }
        }

        public string AutoControlDisabledText
        {
            get
            {
                if (!_autoControlsDisabled)
                    return ENABLED;

                return DISABLED;
            }
        }

        public ushort DisplayUnits
        {
            get => _displayUnit;
            set
            {
                if (_displayUnit == value)
                    return;

                _displayUnit = value;
                FirePropertyChangedEvent(nameof(DisplayUnits));
            }
        }

        public ushort DisplayRounding
        {
            get => _displayRounding;
            set
            {
                if (_displayRounding == value)
                    return;

                _displayRounding = value;
                FirePropertyChangedEvent(nameof(DisplayRounding));
            }
        }

        public ushort DisplayType
        {
            get => _displayType;
            set
            {
                if (_displayType == value)
                    return;

                _displayType = value;
                FirePropertyChangedEvent(nameof(DisplayType));
            }
        }

        public bool MoistureSensorOnlineStatus
        {
            get => _moistureSensorOnlineStatus;
            set
            {
                if (_moistureSensorOnlineStatus == value)
                    return;

                _moistureSensorOnlineStatus = value;
                FirePropertyChangedEvent(nameof(MoistureSensorOnlineStatus));
            }
        }

        public double CropMoisture
        {
            get => _cropMoisture;
            set
            {
                if (_cropMoisture == value)
                    return;

                _cropMoisture = value;
                FirePropertyChangedEvent(nameof(CropMoisture));
            }
        }

        public double CropTemperature
        { 
            get => _cropTemperature;
            set
            {
                if (_cropTemperature == value)
                    return;

                _cropTemperature = value;
                FirePropertyChangedEvent(nameof(CropTemperature));
            }
        }

        public uint EmaAlpha1000ths
        {
            get => _emaAlpha1000ths;
            set
            {
                if (_emaAlpha1000ths == value)
                    return;

                _emaAlpha1000ths = value;
                FirePropertyChangedEvent(nameof(EmaAlpha1000ths));
            }
        }

        public int ZeroPointValue
        {
            get => _zeroPointValue;
            set
            {
                if (_zeroPointValue == value)
                    return;

                _zeroPointValue = value;
                FirePropertyChangedEvent(nameof(ZeroPointValue));
            }
        }

        /// <summary>
        /// Assigning this property directly does not update the Loadcell1Reversed to
        /// Loadcell5Reversed flags; only _loadcellPolaritiesParameter_ValueUpdated derives them.
        /// </summary>
        public ushort LoadcellPolarities
        {
            get => _loadcellPolarities;
            set
            {
                if (_loadcellPolarities == value) { return; }
                _loadcellPolarities = value;
                FirePropertyChangedEvent(nameof(LoadcellPolarities));
            }
        }

        public bool Loadcell1Reversed
        {
            get => _loadcell1Reversed;
            set
            {
                if (_loadcell1Reversed == value) { return; }
                _loadcell1Reversed = value;
                FirePropertyChangedEvent(nameof(Loadcell1Reversed));
            }
        }

        public bool Loadcell2Reversed
        {
            get => _loadcell2Reversed;
            set
            {
                if (_loadcell2Reversed == value) { return; }
                _loadcell2Reversed = value;
                FirePropertyChangedEvent(nameof(Loadcell2Reversed));
            }
        }

        public bool Loadcell3Reversed
        {
            get => _loadcell3Reversed;
            set
            {
                if (_loadcell3Reversed == value) { return; }
                _loadcell3Reversed = value;
                FirePropertyChangedEvent(nameof(Loadcell3Reversed));
            }
        }

        public bool Loadcell4Reversed
        {
            get => _loadcell4Reversed;
            set
            {
                if (_loadcell4Reversed == value) { return; }
                _loadcell4Reversed = value;
                FirePropertyChangedEvent(nameof(Loadcell4Reversed));
            }
        }

        public bool Loadcell5Reversed
        {
            get => _loadcell5Reversed;
            set
            {
                if (_loadcell5Reversed == value) { return; }
                _loadcell5Reversed = value;
                FirePropertyChangedEvent(nameof(Loadcell5Reversed));
            }
        }
    }
}
