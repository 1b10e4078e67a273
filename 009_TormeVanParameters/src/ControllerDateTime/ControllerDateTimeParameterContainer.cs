/*
 * Turns the controller's raw clock parameter into a DateTime and back. Each ValueUpdated from the
 * parameter rebuilds ControllerDateTime from its raw readings, and that property raises a change
 * only when the value differs. SetDateTime goes the other way: it packs a DateTime into bytes,
 * stores them in the parameter and raises ParameterReadyToSend.
 */
using Common.Tools;
using TormeVan.Common;
using TormeVan.Parameters.Common;
using RenviRio.Communication;

namespace TormeVan.Parameters.ControllerDateTime
{
    /// <summary>
    /// The controller clock, polled at low priority. The one-byte year counts from 2000; a reading
    /// that is no date (all zero) gives DateTime.MinValue.
    /// </summary>
    public class ControllerDateTimeParameterContainer : ParameterContainer, IControllerDateTimeParameter
    {
        private const int YEAR_BASE = 2000;
        private readonly ControllerDateTimeParameter _controllerDateTimeParameter;
        private DateTime _controllerDateTime;

        public ControllerDateTimeParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, ControllerDateTimeParameter controllerDateTimeParameter) :
            base(device, deviceConnection, PollingPriority.Low)
        {
            _controllerDateTimeParameter = controllerDateTimeParameter;
            Parameters.Add(_controllerDateTimeParameter);
            _controllerDateTimeParameter.ValueUpdated += (_, _) =>
            {
                var raw = _controllerDateTimeParameter.RawReadings;
                try
                {
                    // For example, a raw year of 24, month 3 and day 15 gives 15 March 2024; a
                    // month or day of zero, or any field out of range, throws.
                    ControllerDateTime = new DateTime(YEAR_BASE + raw.Year, raw.Month, raw.Day, raw.Hours, raw.Minutes, raw.Seconds);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // A reading that is not a valid date becomes MinValue, and the exception does
                    // not leave the handler.
                    ControllerDateTime = DateTime.MinValue;
                }
            };
            RequestUpdate = true;
            ContainerType = ContainerId.ControllerDateTime;
        }

        public DateTime ControllerDateTime
        {
            get => _controllerDateTime;
            set
            {
                if (_controllerDateTime == value)
                    return;
                _controllerDateTime = value;
                FirePropertyChangedEvent();
            }
        }

        /// <summary>
        /// Sends the date and time to the controller.
        /// </summary>
        public void SetDateTime(DateTime dateTime)
        {
            // Only years 2000 to 2255 fit the one-byte year. SetDateTime does not change
            // ControllerDateTime, which follows only the controller's next reading.
            var raw = new ControllerDateTimeRawReadings
            {
                Year = (byte)(dateTime.Year - YEAR_BASE),
                Month = (byte)dateTime.Month,
                Day = (byte)dateTime.Day,
                Hours = (byte)dateTime.Hour,
                Minutes = (byte)dateTime.Minute,
                Seconds = (byte)dateTime.Second,
            };
            _controllerDateTimeParameter.SetValue(raw.StructureToByteArray());
            // The bytes are stored before the event is raised, so a handler that reads the
            // parameter gets the new value.
            FireParameterReadyToSendEvent(_controllerDateTimeParameter);
        }
    }
}
