/*
 * Groups five on/off logging settings into one container polled at low priority, exposing each as
 * a bool and letting callers flip it. Each flag is read from its numeric parameter's decimal
 * value, where any nonzero value counts as on. A toggle writes the inverse flag as one
 * BitConverter byte, hands the parameter to FireParameterReadyToSendEvent, then raises a property
 * change for that flag. RequestUpdate starts true and is cleared by a value update of the generic
 * logging parameter.
 */
using RenviRio.Protocol;
using RenviRio.Communication;
using Common.Tools;
using System.Text;
using TormeVan.Common;

using TormeVan.Parameters.Common;

namespace TormeVan.Parameters.Logging
{
    public class LoggingParameterContainer : ParameterContainer, ILoggingParameter
    {
        private NumericParameter _genericLoggingParameter;
        private NumericParameter _weightLoggingParameter;
        private NumericParameter _driveLoggingParameter;
        private NumericParameter _augerLoggingParameter;
        private NumericParameter _loadLoggingParameter;

        public LoggingParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, NumericParameter genericLoggingParameter, NumericParameter weightLoggingParameter, 
            NumericParameter driveLoggingParameter, NumericParameter augerLoggingParameter, NumericParameter loadLoggingParameter) :
            base(device, deviceConnection, PollingPriority.Low)
        {
            _genericLoggingParameter = genericLoggingParameter;
            _weightLoggingParameter = weightLoggingParameter;
            _driveLoggingParameter = driveLoggingParameter;
            _augerLoggingParameter = augerLoggingParameter;
            _loadLoggingParameter = loadLoggingParameter;
            Parameters.Add(_genericLoggingParameter);
            Parameters.Add(_weightLoggingParameter);
            Parameters.Add(_driveLoggingParameter);
            Parameters.Add(_augerLoggingParameter);
            Parameters.Add(_loadLoggingParameter);
            // Only the generic parameter is watched: once it reports a value, the container stops
            // requesting an update, whether or not the other four have arrived.
            _genericLoggingParameter.ValueUpdated += (sender, u) => { this.RequestUpdate = false; };

            // Set after the handler is attached; in this class only that handler clears it.
            RequestUpdate = true;

            ContainerType = ContainerId.Logging;
        }
        public bool GenericLoggingEnabled
        {
            // Convert.ToBoolean on a decimal is true for any nonzero value, so 2 reads as enabled
            // just as 1 does.
            get { return Convert.ToBoolean(_genericLoggingParameter.GetDecimalValue()); }
        }

        public bool WeightLoggingEnabled
        {
            get { return Convert.ToBoolean(_weightLoggingParameter.GetDecimalValue()); }
        }

        public bool DriveLoggingEnabled
        {
            get { return Convert.ToBoolean(_driveLoggingParameter.GetDecimalValue()); }
        }

        public bool AugerLoggingEnabled
        {
            get { return Convert.ToBoolean(_augerLoggingParameter.GetDecimalValue()); }
        }

        public bool LoadLoggingEnabled
        {
            get { return Convert.ToBoolean(_loadLoggingParameter.GetDecimalValue()); }
        }

        public void ToggleGenericLoggingEnabled()
        {
            // The current flag is read, inverted and encoded by BitConverter as a single byte, 1
            // for on and 0 for off; the send event comes before the property change, and the other
            // four toggles keep this order.
            _genericLoggingParameter.SetValue(BitConverter.GetBytes(!GenericLoggingEnabled));
            FireParameterReadyToSendEvent(_genericLoggingParameter);
            // The property name raised here is the flag property's name.
            FirePropertyChangedEvent(nameof(GenericLoggingEnabled));
        }

        public void ToggleWeightLoggingEnabled()
        {
            _weightLoggingParameter.SetValue(BitConverter.GetBytes(!WeightLoggingEnabled));
            FireParameterReadyToSendEvent(_weightLoggingParameter);
            FirePropertyChangedEvent(nameof(WeightLoggingEnabled));
        }

        public void ToggleDriveLoggingEnabled()
        {
            _driveLoggingParameter.SetValue(BitConverter.GetBytes(!DriveLoggingEnabled));
            FireParameterReadyToSendEvent(_driveLoggingParameter);
            FirePropertyChangedEvent(nameof(DriveLoggingEnabled));
        }

        public void ToggleAugerLoggingEnabled()
        {
            _augerLoggingParameter.SetValue(BitConverter.GetBytes(!AugerLoggingEnabled));
            FireParameterReadyToSendEvent(_augerLoggingParameter);
            FirePropertyChangedEvent(nameof(AugerLoggingEnabled));
        }

        public void ToggleLoadLoggingEnabled()
        {
            _loadLoggingParameter.SetValue(BitConverter.GetBytes(!LoadLoggingEnabled));
            FireParameterReadyToSendEvent(_loadLoggingParameter);
            FirePropertyChangedEvent(nameof(LoadLoggingEnabled));
        }
    }
}
