/*
 * Wraps a single smart-filter result parameter in a low-priority container and exposes its decoded
 * fields as five double properties. When the parameter raises ValueUpdated, the handler copies
 * envelope top and bottom, noise envelope magnitude, confidence and the filter output straight
 * from RawReadings, with no scaling. Each property raises PropertyChanged only when its new value
 * differs from the stored one.
 */
using Common.Tools;
using TormeVan.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Parameters.SmartFilterResult
{
    internal class SmartFilterResultParameterContainer : ParameterContainer, ISmartFilterResultParameter
    {
        private double _envelopeTop;
        private double _envelopeBottom;
        private double _noiseEnvelopeMagnitude;
        private double _confidence;
        private double _smartFilteredWeight;

        private readonly SmartFilterResultParameter _smartFilterResultParameter;
        public SmartFilterResultParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, SmartFilterResultParameter smartFilterResultParameter)
            : base(device, deviceConnection, PollingPriority.Low)
        {
            _smartFilterResultParameter = smartFilterResultParameter;
            Parameters.Add(_smartFilterResultParameter);

            _smartFilterResultParameter.ValueUpdated += _smartFilterResultParameter_ValueUpdated;

            RequestUpdate = true;
            ContainerType = ContainerId.SmartFilterResult;
        }

        /// <summary>
        /// Casts the sender directly without a type check, so it throws InvalidCastException if any
        /// other sender raises the event. Fields are assigned in order, and each changed one raises
        /// its own PropertyChanged.
        /// </summary>
        private void _smartFilterResultParameter_ValueUpdated(object sender, uint e)
        {
            var rawValues = ((SmartFilterResultParameter)sender).RawReadings;
            EnvelopeTop = rawValues.envelopeTop;
            EnvelopeBottom = rawValues.envelopeBottom;
            NoiseEnvelopeMagnitude = rawValues.noiseEnvelopeMagnitude;
            Confidence = rawValues.confidence;
            SmartFilteredWeight = rawValues.smartFilterOutput;
        }

        /// <summary>
        /// The setters compare doubles with ==, so an identical reading raises nothing, while any
        /// difference, however small, notifies listeners.
        /// </summary>
        public double EnvelopeTop
        {
            get => _envelopeTop;
            set
            {
                if (_envelopeTop == value)
                {
                    return;
                }
                _envelopeTop = value;
                FirePropertyChangedEvent(nameof(EnvelopeTop));
            }
        }

        public double EnvelopeBottom
        {
            get => _envelopeBottom;
            set
            {
                if (_envelopeBottom == value)
                {
                    return;
                }
                _envelopeBottom = value;
                FirePropertyChangedEvent(nameof(EnvelopeBottom));
            }
        }

        public double NoiseEnvelopeMagnitude
        {
            get => _noiseEnvelopeMagnitude;
            set
            {
                if (_noiseEnvelopeMagnitude == value)
                {
                    return;
                }
                _noiseEnvelopeMagnitude = value;
                FirePropertyChangedEvent(nameof(NoiseEnvelopeMagnitude));
            }
        }

        public double Confidence
        {
            get => _confidence;
            set
            {
                if (_confidence == value)
                {
                    return;
                }
                _confidence = value;
                FirePropertyChangedEvent(nameof(Confidence));
            }
        }

        public double SmartFilteredWeight
        {
            get => _smartFilteredWeight;
            set
            {
                if (_smartFilteredWeight == value)
                {
                    return;
                }
                _smartFilteredWeight = value;
                FirePropertyChangedEvent(nameof(SmartFilteredWeight));
            }
        }
    }
}
