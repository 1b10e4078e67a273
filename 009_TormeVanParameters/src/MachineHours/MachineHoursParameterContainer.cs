/*
 * Turns the controller's machine hours parameter into three decimal hour counts. Each ValueUpdated
 * recomputes all three from the parameter's raw readings. Each private setter raises a property
 * change only for a counter whose value moved.
 */
using Common.Tools;
using TormeVan.Parameters.Common;
using RenviRio.Communication;

namespace TormeVan.Parameters.MachineHours
{
    /// <summary>
    /// The controller's hour counters in hours, polled at low priority.
    /// </summary>
    public class MachineHoursParameterContainer : ParameterContainer, IMachineHoursParameter
    {
        /// <summary>
        /// Raw counts are tenths of an hour: 12345 tenths times 0.1 gives 1234.5 hours, exact in
        /// decimal.
        /// </summary>
        private const decimal HOURS_SCALE = 0.1m;
        private decimal _poweredHours;
        private decimal _traveledHours;
        private decimal _augerHours;

        public MachineHoursParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, MachineHoursParameter machineHoursParameter) :
            base(device, deviceConnection, PollingPriority.Low)
        {
            Parameters.Add(machineHoursParameter);
            // When the event comes from the parameter's Update, RawReadings is decoded before the
            // event fires, so this reads the new counts.
            machineHoursParameter.ValueUpdated += (_, _) =>
            {
                var raw = machineHoursParameter.RawReadings;
                PoweredHours = HOURS_SCALE * raw.PoweredHours10ths;
                TraveledHours = HOURS_SCALE * raw.TraveledHours10ths;
                AugerHours = HOURS_SCALE * raw.AugerHours10ths;
            };
            RequestUpdate = true;
            ContainerType = ContainerId.MachineHours;
        }

        public decimal PoweredHours
        {
            get => _poweredHours;
            // Private, so the hours change only through the reading handler.
            private set
            {
                if (_poweredHours == value)
                    return;
                _poweredHours = value;
                FirePropertyChangedEvent();
            }
        }

        public decimal TraveledHours
        {
            get => _traveledHours;
            private set
            {
                if (_traveledHours == value)
                    return;
                _traveledHours = value;
                FirePropertyChangedEvent();
            }
        }

        public decimal AugerHours
        {
            get => _augerHours;
            private set
            {
                if (_augerHours == value)
                    return;
                _augerHours = value;
                FirePropertyChangedEvent();
            }
        }
    }
}
