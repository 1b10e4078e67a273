/*
 * Declares an error container that is mostly read-only: sensor error flags, timeout flags and
 * OutputError states for the increase and decrease outputs of tine, pitch and both wheels, plus
 * down-pressure and latch states. The only settable members are one DisableAutoControl flag per
 * controlled output (down pressure, tine, pitch, the two wheels and the latch). Calibration mode
 * is switched through a method rather than a property.
 */
namespace Velmezo.SD7.Parameters.ErrorParameters
{
    using System.ComponentModel;

    using Velmezo.SD7.Parameters.Common;
    using Velmezo.SD7.Parameters.Enums;

    public interface IErrorParameter
        : IPollingParameterContainer, INotifyPropertyChanged
    {
        OutputError DownPressureOutputErrorStateValue { get; }

        bool DownPressureDisableAutoControlValue { get; set; }

        bool TineSensorErrorValue { get; }

        OutputError TineIncreaseOutputErrorStateValue { get; }

        OutputError TineDecreaseOutputErrorStateValue { get; }

        /// <summary>
        /// Here the tine timeout is a bool flag, while the restricted container uses the same name
        /// for a settable decimal, so the two cannot be bound interchangeably.
        /// </summary>
        bool TineTimeoutValue { get; }

        bool TineDisableAutoControlValue { get; set; }

        bool PitchSensorErrorValue { get; }

        OutputError PitchIncreaseOutputErrorStateValue { get; }

        OutputError PitchDecreaseOutputErrorStateValue { get; }

        bool PitchTimeoutValue { get; }

        bool PitchDisableAutoControlValue { get; set; }

        bool SteeringControlErrorValue { get; }

        bool LeftWheelSensorErrorValue { get; }

        OutputError LeftWheelIncreaseOutputErrorStateValue { get; }

        OutputError LeftWheelDecreaseOutputErrorStateValue { get; }

        bool LeftWheelTimeoutValue { get; }

        bool LeftWheelDisableAutoControlValue { get; set; }

        bool RightWheelSensorErrorValue { get; }

        OutputError RightWheelIncreaseOutputErrorStateValue { get; }

        OutputError RightWheelDecreaseOutputErrorStateValue { get; }

        bool RightWheelTimeoutValue { get; }

        bool RightWheelDisableAutoControlValue { get; set; }

        bool LeftWingSensorErrorValue { get; }

        bool RightWingSensorErrorValue { get; }

        OutputError LatchOutputErrorStateValue { get; }

        bool LatchLeftValue { get; }

        bool LatchRightValue { get; }

        bool LatchDisableAutoControlValue { get; set; }

        /// <summary>
        /// This is the only method declared in any of these container interfaces. It takes an on or
        /// off flag and returns nothing.
        /// </summary>
        void SetCalibrationMode(bool enabled);
    }
}
