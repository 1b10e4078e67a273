/*
 * Groups seven controller parameters for the scale settings into one low-priority container and
 * exposes their values as change-notifying properties. Reads come in through ValueUpdated
 * handlers: the settings block is decoded and several fields are multiplied by fixed scales, while
 * numeric parameters are converted to doubles or cast to enums. Writes go the other way: a public
 * setter or send method writes a parameter and then calls FireParameterReadyToSendEvent to queue
 * it. Every property setter compares with the stored value and returns early, so PropertyChanged,
 * and the extra Updated events, fire only on a real change.
 */
using System;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Parameters.Merlin
{
    public class MerlinSettingsParameterContainer : ParameterContainer, IMerlinSettingsParameter
    {
        private readonly NumericParameter _calibrateZeroParameter;
        private readonly MerlinSettingsParameter _weightSettingsParameter;
        private readonly NumericParameter _weightChangeThresholdParameter;
        /// <summary>
        /// No handler is attached to this parameter; CalibrationFactor is filled from the
        /// calibrationRatio field of the settings block instead.
        /// </summary>
        private readonly NumericParameter _calibrationFactorParameter;
        private readonly NumericParameter _unloadTimeoutParameter;
        private readonly NumericParameter _blockConfidenceParameter;
        private readonly NumericParameter _endUnloadRateParameter;

        /// <summary>
        /// Raw weights are thousandths, e.g. certifiedWeight 12500 becomes KnownWeight 12.5, and
        /// SendNewCalibrationFactorWeights divides by the same factor to turn it back.
        /// </summary>
        private const double WEIGHT_SCALE = 0.001;
        private const double BALANCE_SCALE = 0.1;
        /// <summary>
        /// A raw maxCartWeight of 150000 becomes 1500.0; the ratio scale works the same way, so 85
        /// becomes 0.85.
        /// </summary>
        private const double MAX_CART_WEIGHT_SCALE = 0.01;
        private const double AXLE_TO_HITCH_SCALE = 0.01;
        /// <summary>
        /// A raw calibrationRatio of 1500000000 becomes 1.5; SendNewCalibrationFactor divides by
        /// this scale to go back.
        /// </summary>
        private const double CALBIRATION_FACTOR_SCALE = 0.000000001;
        /// <summary>
        /// All three reset values are zero and are written into the settings block by
        /// ResetCalibrationFactor.
        /// </summary>
        private const uint RESET_CAL_FACTOR = 0;
        private const uint RESET_CERTIFIED = 0;
        private const uint RESET_UNCERTIFIED = 0;

        private double _maxCartWeight;
        private double _axleToHitchRatio;
        private ExcitationVoltage _merlin1ExcitationVoltage;
        private double _merlin1MaxRatedWeight;
        private double _merlin1Sensitivity;
        private ExcitationVoltage _merlin2ExcitationVoltage;
        private double _merlin2MaxRatedWeight;
        private double _merlin2Sensitivity;
        private double _knownWeight;
        private double _uncertifiedWeight;
        private double _calibrationFactor;
        private double _weightChangeThreshold;
        private double _unloadTimeout;
        private ConfidenceLevels _blockConfidence;
        private EndUnloadRate _endUnloadRate;

        public MerlinSettingsParameterContainer(
            IFormsDevice device,
            IDeviceConnection deviceConnection,
            NumericParameter calibrateZeroParameter,
            MerlinSettingsParameter weightSettingsParameter,
            NumericParameter weightChangeThresholdParameter,
            NumericParameter calibrationFactorParameter,
            NumericParameter unloadTimeoutParameter,
            NumericParameter blockConfidenceParameter,
            NumericParameter endUnloadRateParameter
            )
            : base(device, deviceConnection, PollingPriority.Low)
        {
            _calibrateZeroParameter = calibrateZeroParameter;
            _weightSettingsParameter = weightSettingsParameter;
            _weightChangeThresholdParameter = weightChangeThresholdParameter;
            _calibrationFactorParameter = calibrationFactorParameter;
            _unloadTimeoutParameter = unloadTimeoutParameter;
            _blockConfidenceParameter = blockConfidenceParameter;
            _endUnloadRateParameter = endUnloadRateParameter;

            // All seven parameters go into the base container's Parameters collection, including
            // the calibrate-zero and calibration-factor ones, which get no handler below.
            Parameters.Add(_calibrateZeroParameter);
            Parameters.Add(_weightSettingsParameter);
            Parameters.Add(_weightChangeThresholdParameter);
            Parameters.Add(_calibrationFactorParameter);
            Parameters.Add(_unloadTimeoutParameter);
            Parameters.Add(_blockConfidenceParameter);
            Parameters.Add(_endUnloadRateParameter);

            // Five of the seven parameters feed properties; each handler checks the sender type
            // and does nothing for any other sender.
            _weightSettingsParameter.ValueUpdated += _weightSettingsParameter_ValueUpdated;
            _weightChangeThresholdParameter.ValueUpdated += WeightChangeThresholdParameterOnValueUpdated;
            _unloadTimeoutParameter.ValueUpdated += UnloadTimeoutParameterOnValueUpdated;
            _blockConfidenceParameter.ValueUpdated += BlockConfidenceParameterOnValueUpdated;
            _endUnloadRateParameter.ValueUpdated += EndUnloadRateParameterOnValueUpdated;

            RequestUpdate = true;
            ContainerType = ContainerId.MerlinSettings;
        }

        /// <summary>
        /// Goes through the private setter, so a value read from the device only raises
        /// PropertyChanged and is not written back.
        /// </summary>
        private void WeightChangeThresholdParameterOnValueUpdated(object sender, uint e)
        {
            if (sender is NumericParameter param)
            {
                WeightChangeThreshold = decimal.ToDouble(param.GetDecimalValue());
            }
        }

        /// <summary>
        /// The public UnloadTimeout setter also writes the value into the parameter and queues it
        /// for sending whenever it differs from the stored double.
        /// </summary>
        private void UnloadTimeoutParameterOnValueUpdated(object sender, uint e)
        {
            if (sender is NumericParameter param)
            {
                UnloadTimeout = decimal.ToDouble(param.GetDecimalValue());
            }
        }

        private void BlockConfidenceParameterOnValueUpdated(object sender, uint e)
        {
            if (sender is NumericParameter conf)
            {
                // The value passes through Convert.ToUInt16, which throws OverflowException
                // outside 0 to 65535, and is then cut to its low byte, so 3 maps to 3 but 258 maps
                // to 2. The public setter then writes it back and queues it if it changed.
                BlockConfidence = (ConfidenceLevels)(byte)Convert.ToUInt16(conf.Value);
            }
        }

        private void EndUnloadRateParameterOnValueUpdated(object sender, uint e)
        {
            if (sender is NumericParameter input)
            {
                // Unlike BlockConfidence there is no byte cut here; the 16-bit value is cast
                // straight to the enum, so values without a named member pass through.
                EndUnloadRate = (EndUnloadRate)Convert.ToUInt16(input.Value);
            }
        }

        /// <summary>
        /// Spreads one decoded settings block over eleven properties. Rated weights and
        /// sensitivities are taken unscaled, while cart weight, ratio, both calibration weights and
        /// the calibration ratio are scaled by the constants above.
        /// </summary>
        private void _weightSettingsParameter_ValueUpdated(object sender, uint e)
        {
            if (sender is MerlinSettingsParameter weightParam)
            {
                // RawReadings was assigned before the event fired, so it matches the bytes that
                // raised it.
                var value = weightParam.RawReadings;
                MaxCartWeight = value.maxCartWeight * MAX_CART_WEIGHT_SCALE;
                AxleToHitchRatio = value.axleToHitchRatio * AXLE_TO_HITCH_SCALE;

                Merlin1ExcitationVoltage = (ExcitationVoltage)value.merlin1.excitation;
                Merlin1MaxRatedWeight = value.merlin1.fullScaleWeight;
                Merlin1Sensitivity = value.merlin1.sensitivity;

                Merlin2ExcitationVoltage = (ExcitationVoltage)value.merlin2.excitation;
                Merlin2MaxRatedWeight = value.merlin2.fullScaleWeight;
                Merlin2Sensitivity = value.merlin2.sensitivity;
                // The UncertifiedWeight and CalibrationFactor setters also raise their own Updated
                // events if the value changed.
                KnownWeight = value.certifiedWeight * WEIGHT_SCALE;
                UncertifiedWeight = value.uncertifiedWeight * WEIGHT_SCALE;
                CalibrationFactor = value.calibrationRatio * CALBIRATION_FACTOR_SCALE;
            }
        }
        
        /// <summary>
        /// Raises PropertyChanged under the name OverloadedState without changing any field of this
        /// class.
        /// </summary>
        public void Refresh()
        {
            FirePropertyChangedEvent("OverloadedState");
        }

        /// <summary>
        /// The settings setters compare doubles with ==, so reassigning the same decoded value
        /// raises nothing, while any tiny difference counts as a change.
        /// </summary>
        public double MaxCartWeight
        {
            get => _maxCartWeight;
            set
            {
                if (_maxCartWeight == value)
                {
                    return;
                }
                _maxCartWeight = value;
                FirePropertyChangedEvent(nameof(MaxCartWeight));
            }
        }

        public double AxleToHitchRatio
        {
            get => _axleToHitchRatio;
            set
            {
                if (_axleToHitchRatio == value)
                {
                    return;
                }
                _axleToHitchRatio = value;
                FirePropertyChangedEvent(nameof(AxleToHitchRatio));
            }
        }

        public ExcitationVoltage Merlin1ExcitationVoltage
        {
            get => _merlin1ExcitationVoltage;
            set
            {
                if (_merlin1ExcitationVoltage == value)
                {
                    return;
                }
                _merlin1ExcitationVoltage = value;
                FirePropertyChangedEvent(nameof(Merlin1ExcitationVoltage));
            }
        }

        public double Merlin1MaxRatedWeight
        {
            get => _merlin1MaxRatedWeight;
            set
            {
                if (_merlin1MaxRatedWeight == value)
                {
                    return;
                }
                _merlin1MaxRatedWeight = value;
                FirePropertyChangedEvent(nameof(Merlin1MaxRatedWeight));
            }
        }

        public double Merlin1Sensitivity
        {
            get => _merlin1Sensitivity;
            set
            {
                if (_merlin1Sensitivity == value)
                {
                    return;
                }
                _merlin1Sensitivity = value;
                FirePropertyChangedEvent(nameof(Merlin1Sensitivity));
            }
        }
    
        public ExcitationVoltage Merlin2ExcitationVoltage
        {
            get => _merlin2ExcitationVoltage;
            set
            {
                if (_merlin2ExcitationVoltage == value)
                {
                    return;
                }
                _merlin2ExcitationVoltage = value;
                FirePropertyChangedEvent(nameof(Merlin2ExcitationVoltage));
            }
        }

        public double Merlin2MaxRatedWeight
        {
            get => _merlin2MaxRatedWeight;
            set
            {
                if (_merlin2MaxRatedWeight == value)
                {
                    return;
                }
                _merlin2MaxRatedWeight = value;
                FirePropertyChangedEvent(nameof(Merlin2MaxRatedWeight));
            }
        }

        public double Merlin2Sensitivity
        {
            get => _merlin2Sensitivity;
            set
            {
                if (_merlin2Sensitivity == value)
                {
                    return;
                }
                _merlin2Sensitivity = value;
                FirePropertyChangedEvent(nameof(Merlin2Sensitivity));
            }
        }

        public double KnownWeight 
        {
            get => _knownWeight;
            set
            {
                if (_knownWeight == value)
                {
                    return;
                }
                _knownWeight = value;
                FirePropertyChangedEvent(nameof(KnownWeight));
            }
        }

        /// <summary>
        /// UncertifiedWeightUpdated is raised before PropertyChanged, so its handlers run first.
        /// </summary>
        public double UncertifiedWeight 
        {
            get => _uncertifiedWeight;
            set
            {
                if (_uncertifiedWeight == value)
                {
                    return;
                }
                _uncertifiedWeight = value;
                UncertifiedWeightUpdated?.Invoke(this, EventArgs.Empty);
                FirePropertyChangedEvent(nameof(UncertifiedWeight));
            }
        }

        /// <summary>
        /// Only the settings handler sets this. New factors are sent through
        /// SendNewCalibrationFactor, and this property changes only after a settings block with a
        /// new calibrationRatio is decoded.
        /// </summary>
        public double CalibrationFactor
        {
            get => _calibrationFactor;
            private set
            {
                if (_calibrationFactor == value)
                {
                    return;
                }
                _calibrationFactor = value;
                CalibrationFactorUpdated?.Invoke(this, EventArgs.Empty);
                FirePropertyChangedEvent(nameof(CalibrationFactor));
            }
        }

        /// <summary>
        /// Only the parameter handler assigns this; SetWeightChangeThreshold writes the parameter
        /// and leaves this property as it is.
        /// </summary>
        public double WeightChangeThreshold
        {
            get => _weightChangeThreshold;
            private set
            {
                if (_weightChangeThreshold == value)
                {
                    return;
                }
                _weightChangeThreshold = value;
                FirePropertyChangedEvent(nameof(WeightChangeThreshold));
            }
        }

        public double UnloadTimeout
        {
            // Like the read-only properties, this setter raises PropertyChanged; it also
            // writes the new value to the parameter and queues it.
            get => _unloadTimeout;
            set
            {
                if (_unloadTimeout == value)
                {
                    return;
                }

                _unloadTimeout = value;
                // The double-to-decimal cast throws OverflowException for NaN, infinity or values
                // beyond decimal's range, and that happens after the field has already been
                // changed.
                _unloadTimeoutParameter.SetValue((decimal)_unloadTimeout);
                FireParameterReadyToSendEvent(_unloadTimeoutParameter);
                FirePropertyChangedEvent(nameof(UnloadTimeout));
            }
        }

        public ConfidenceLevels BlockConfidence
        {
            get => _blockConfidence;
            set
            {
                if (_blockConfidence == value)
                {
                    return;
                }

                _blockConfidence = value;
                // The enum is cast to its underlying number, so a member whose value is 3 goes out
                // as 3m.
                _blockConfidenceParameter.SetValue((decimal)_blockConfidence);
                FireParameterReadyToSendEvent(_blockConfidenceParameter);
                FirePropertyChangedEvent(nameof(BlockConfidence));
            }
        }

        public EndUnloadRate EndUnloadRate
        {
            get => _endUnloadRate;
            set
            {
                if (_endUnloadRate == value)
                {
                    return;
                }

                _endUnloadRate = value;
                _endUnloadRateParameter.SetValue((decimal)_endUnloadRate);
                FireParameterReadyToSendEvent(_endUnloadRateParameter);
                FirePropertyChangedEvent(nameof(EndUnloadRate));
            }
        }

        /// <summary>
        /// BitConverter.GetBytes(true) gives a one-byte array holding 1, which goes through the
        /// byte-array SetValue overload and is then queued.
        /// </summary>
        public void ZeroScale()
        {
            _calibrateZeroParameter.SetValue(BitConverter.GetBytes(true));
            FireParameterReadyToSendEvent(_calibrateZeroParameter);
        }

        /// <summary>
        /// Only the parameter is written here; the WeightChangeThreshold property is set later by
        /// its ValueUpdated handler.
        /// </summary>
        public void SetWeightChangeThreshold(decimal weightChangeThreshold)
        {
            _weightChangeThresholdParameter.SetValue(weightChangeThreshold);
            FireParameterReadyToSendEvent(_weightChangeThresholdParameter);
        }

        /// <summary>
        /// Rebuilds the whole settings block from the last decoded RawReadings and changes only the
        /// two calibration weights. For example, 12.5 / 0.001 is 12500, and Convert.ToUInt32 rounds
        /// to the nearest integer, so a floating result such as 12499.9999 still gives 12500. A
        /// negative weight throws OverflowException. If the bytes differ, SetValue runs Update,
        /// which raises ValueUpdated and reassigns every property from the new block.
        /// </summary>
        public void SendNewCalibrationFactorWeights()
        {
            var value = _weightSettingsParameter.RawReadings;
            value.uncertifiedWeight = Convert.ToUInt32(UncertifiedWeight / WEIGHT_SCALE);
            value.certifiedWeight = Convert.ToUInt32(KnownWeight / WEIGHT_SCALE);

            _weightSettingsParameter.SetValue(value.StructureToByteArray());
            FireParameterReadyToSendEvent(_weightSettingsParameter);
        }

        /// <summary>
        /// Zeros the two weights and the calibration ratio and keeps every other field of the last
        /// decoded block, then queues the block like a normal weight send.
        /// </summary>
        public void ResetCalibrationFactor()
        {
            var value = _weightSettingsParameter.RawReadings;
            value.uncertifiedWeight = RESET_UNCERTIFIED;
            value.certifiedWeight = RESET_CERTIFIED;
            value.calibrationRatio = RESET_CAL_FACTOR;

            _weightSettingsParameter.SetValue(value.StructureToByteArray());
            FireParameterReadyToSendEvent(_weightSettingsParameter);
        }

        public void SendNewCalibrationFactor(double calibrationFactor)
        {
            // For example, 1.5 / 1e-9 gives 1500000000. A factor above about 4.2949 exceeds uint's
            // range, and Convert.ToUInt32 throws OverflowException, as it does for negative
            // factors.
            _calibrationFactorParameter.SetValue((decimal)Convert.ToUInt32(calibrationFactor / CALBIRATION_FACTOR_SCALE));
            FireParameterReadyToSendEvent(_calibrationFactorParameter);
        }

        /// <summary>
        /// Raised by the CalibrationFactor and UncertifiedWeight setters before their
        /// PropertyChanged.
        /// </summary>
        public event EventHandler<EventArgs> CalibrationFactorUpdated; 
        public event EventHandler<EventArgs> UncertifiedWeightUpdated;
    }
}
