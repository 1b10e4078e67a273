/*
 * Declares a diagnostics container in which every member is get-only, so callers can read these
 * values and watch them through property change notifications but cannot write any of them. Most
 * values are decimals, and two members use a narrower or enum type.
 */
namespace Velmezo.SD7.Parameters.DiagnosticsParameter
{
    using System.ComponentModel;

    using Velmezo.SD7.Parameters.Common;
    using Velmezo.SD7.Parameters.Enums;

    public interface IDiagnosticParameter
        : IPollingParameterContainer, INotifyPropertyChanged
    {
        decimal TimeSinceBootValue { get; }

        /// <summary>
        /// Typed as ushort, so the value is limited to 0 through 65535 and is never negative.
        /// </summary>
        ushort Vtj1939AddressValue { get; }

        decimal SystemVoltageValue { get; }

        decimal DownPressureVoltageOutputValue { get; }

        decimal DownPressureOutputActualDutyCycleValue { get; }

        decimal TineTargetAngleValue { get; }

        decimal TineSensorTimerValue { get; }

        decimal TineOutputActualDutyCycleValue { get; }

        decimal PitchTargetAngleValue { get; }

        decimal PitchSensorTimerValue { get; }

        decimal PitchOutputActualDutyCycleValue { get; }

        /// <summary>
        /// This member is typed as OutputCommand rather than SteerState, so it can hold Hold
        /// through Phase or the 20 to 22 values.
        /// </summary>
        OutputCommand SteeringControlSteerStateValue { get; }

        decimal LeftWheelTargetAngleValue { get; }

        decimal LeftWheelSensorTimerValue { get; }

        decimal LeftWheelOutputActualDutyCycleValue { get; }

        decimal RightWheelTargetAngleValue { get; }

        decimal RightWheelSensorTimerValue { get; }

        decimal RightWheelOutputActualDutyCycleValue { get; }

        decimal LeftWingTargetAngleValue { get; }

        decimal LeftWingSensorPositionValue { get; }

        decimal LeftWingSensorTimerValue { get; }

        decimal RightWingTargetAngleValue { get; }

        decimal RightWingSensorPositionValue { get; }

        decimal RightWingSensorTimerValue { get; }
    }
}
