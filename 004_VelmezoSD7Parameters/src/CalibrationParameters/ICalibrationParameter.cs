/*
 * Declares the contract for a calibration container: six sensor groups (pitch, tine, left and
 * right wheel, left and right wing), each with a settable reverse-sensor flag, a read-only voltage
 * and a read-only absolute angle, followed by settable angle limits. Because it extends the
 * polling container interface, an implementer also carries the parameter list, the send event, the
 * update flag and a polling priority. Property changes are published through
 * INotifyPropertyChanged.
 */
namespace Velmezo.SD7.Parameters.CalibrationParameters
{
    using System.ComponentModel;

    using Velmezo.SD7.Parameters.Common;

    public interface ICalibrationParameter
        : IPollingParameterContainer, INotifyPropertyChanged
    {
        #region Pitch

        bool PitchReverseSensorValue { get; set; }

        /// <summary>
        /// Voltage and absolute angle have no setter in any of the six groups, so callers can only
        /// watch them, while the limits beside them can be written.
        /// </summary>
        decimal PitchSensorVoltageValue { get; }

        decimal PitchSensorAbsoluteAngleValue { get; }

        decimal PitchMinAngleValue { get; set; }

        decimal PitchMaxAngleValue { get; set; }

        decimal PitchTransportAngleValue { get; set; }

        #endregion Pitch

        #region Tine

        bool TineReverseSensorValue { get; set; }

        decimal TineSensorVoltageValue { get; }

        decimal TineSensorAbsoluteAngleValue { get; }

        decimal TineMinAngleValue { get; set; }

        decimal TineMaxAngleValue { get; set; }

        #endregion Tine

        #region Left Wheel

        bool LeftWheelReverseSensorValue { get; set; }

        decimal LeftWheelSensorVoltageValue { get; }

        decimal LeftWheelSensorAbsoluteAngleValue { get; }

        /// <summary>
        /// The wheels take field, pivot, transport and max angles instead of a min and max pair.
        /// Pitch adds a transport angle to its min and max, and the tine and the wings have only
        /// min and max.
        /// </summary>
        decimal LeftWheelFieldAngleValue { get; set; }

        decimal LeftWheelPivotAngleValue { get; set; }

        decimal LeftWheelTransportAngleValue { get; set; }

        decimal LeftWheelMaxAngleValue { get; set; }

        #endregion Left Wheel

        #region Right Wheel

        bool RightWheelReverseSensorValue { get; set; }

        decimal RightWheelSensorVoltageValue { get; }

        decimal RightWheelSensorAbsoluteAngleValue { get; }

        decimal RightWheelFieldAngleValue { get; set; }

        decimal RightWheelPivotAngleValue { get; set; }

        decimal RightWheelTransportAngleValue { get; set; }

        decimal RightWheelMaxAngleValue { get; set; }

        #endregion Right Wheel

        #region Left Wing

        bool LeftWingReverseSensorValue { get; set; }

        decimal LeftWingSensorVoltageValue { get; }

        decimal LeftWingSensorAbsoluteAngleValue { get; }

        decimal LeftWingMinAngleValue { get; set; }

        decimal LeftWingMaxAngleValue { get; set; }

        #endregion Left Wing

        #region Right Wing

        bool RightWingReverseSensorValue { get; set; }

        decimal RightWingSensorVoltageValue { get; }

        decimal RightWingSensorAbsoluteAngleValue { get; }

        decimal RightWingMinAngleValue { get; set; }

        decimal RightWingMaxAngleValue { get; set; }

        #endregion Right Wing

        /// <summary>
        /// The payload is a plain string rather than a typed error. The event is nullable, so when
        /// nothing has subscribed, the delegate being raised may be null.
        /// </summary>
        event EventHandler<string>? CalibrationValidationError;
    }
}
