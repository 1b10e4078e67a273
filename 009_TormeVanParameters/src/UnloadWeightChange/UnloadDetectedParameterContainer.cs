/*
 * Wraps an UnloadDetectedParameter in a high-priority polled container and turns its byte updates
 * into ILoad objects. Each ValueUpdated from the parameter converts RawReadings to a Load. A load
 * with an invalid id, or one equal to the current one, is ignored. Otherwise DetectedUnload is
 * set, which raises a property-change notification followed by UnloadDetected.
 */
using TormeVan.Common;
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.Common;
using Common.Tools;
using RenviRio.Communication;
using RenviRio.Protocol;
using System;

namespace TormeVan.Parameters.UnloadWeightChange
{
    public class UnloadDetectedParameterContainer : ParameterContainer, IUnloadDetectedParameter
    {
        private UnloadDetectedParameter _unloadDetectedParameter;
        private ILoad _detectedUnload;
        
        public UnloadDetectedParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection,
            UnloadDetectedParameter unloadDetectedParameter) : base(device, deviceConnection, PollingPriority.High)
        {
            _unloadDetectedParameter = unloadDetectedParameter;
            Parameters.Add(_unloadDetectedParameter);

            _unloadDetectedParameter.ValueUpdated += _unloadDetectedParameter_ValueUpdated;

            RequestUpdate = false;
            ContainerType = ContainerId.UnloadDetected;
        }

        public ILoad DetectedUnload
        {
            get
            {
                return _detectedUnload;
            }
            set
            {
                // On the ILoad interface type, == compares references; the value-based Equals
                // check runs in the update handler before this setter is reached.
                if (_detectedUnload == value)
                    return;

                _detectedUnload = value;
                FirePropertyChangedEvent(nameof(DetectedUnload));

                UnloadDetected?.Invoke(this, _detectedUnload);
            }
        }
        public event EventHandler<ILoad> UnloadDetected;

        private void _unloadDetectedParameter_ValueUpdated(object sender, UInt32 e)
        {
            ILoad unload = (Load)_unloadDetectedParameter.RawReadings;
            if(unload.Id != EConstants.InvalidGuid && !unload.Equals(DetectedUnload))
            {
                DetectedUnload = unload;
                // Cleared again after each accepted load, matching the false set in the
                // constructor.
                RequestUpdate = false;
            }
        }
    }
}
