/*
 * Declares the restricted settings container, in which every member can be both read and written.
 * It covers the bus settings for the two buses, then per-output tuning: minimum current,
 * duty-cycle limits, timeouts and angle tolerances. PID gains appear for tine, pitch and each
 * wheel.
 */
namespace Velmezo.SD7.Parameters.RestrictedParameters
{
    using System.ComponentModel;

    using Velmezo.SD7.Parameters.Common;

    public interface IRestrictedParameter
        : IPollingParameterContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Everything here is a decimal or a bool, so no integer range or enum limits these
        /// settings at the type level.
        /// </summary>
        decimal VtTimeoutValue { get; set; }

        bool VtBusEnabledValue { get; set; }

        bool VtTerminatorEnabledValue { get; set; }

        bool VtJCAProtocolEnabledValue { get; set; }

        decimal VtBaudRateValue { get; set; }

        bool BroadcastBusEnabledValue { get; set; }

        bool BroadcastTerminatorEnabledValue { get; set; }

        bool BroadcastJCAProtocolEnabledValue { get; set; }

        decimal BroadcastBaudRateValue { get; set; }

        decimal DownPressureMinOutputCurrentValue { get; set; }

        decimal DownPressureRampTimeValue { get; set; }

        decimal DownPressureMinDutyCycleValue { get; set; }

        decimal DownPressureMaxDutyCycleValue { get; set; }

        decimal DownPressureModelLiftTimeValue { get; set; }

        /// <summary>
        /// A settable decimal here, while the error container exposes a read-only bool under the
        /// same name.
        /// </summary>
        decimal TineTimeoutValue { get; set; }

        decimal TineAngleDeltaToleranceValue { get; set; }

        decimal TineMinOutputCurrentValue { get; set; }

        /// <summary>
        /// Kp, Ki and Kd gains exist for tine, pitch and the two wheels, but the wings get only a
        /// timeout and an angle tolerance.
        /// </summary>
        decimal TineOutputKpValue { get; set; }

        decimal TineOutputKiValue { get; set; }

        decimal TineOutputKdValue { get; set; }

        decimal TineMinDutyCycleValue { get; set; }

        decimal TineMaxDutyCycleValue { get; set; }

        decimal TinePhaseTimeValue { get; set; }

        decimal PitchTimeoutValue { get; set; }

        decimal PitchAngleDeltaToleranceValue { get; set; }

        decimal PitchMinOutputCurrentValue { get; set; }

        decimal PitchOutputKpValue { get; set; }

        decimal PitchOutputKiValue { get; set; }

        decimal PitchOutputKdValue { get; set; }

        decimal PitchMinDutyCycleValue { get; set; }

        decimal PitchMaxDutyCycleValue { get; set; }

        decimal LeftWheelTimeoutValue { get; set; }

        decimal LeftWheelAngleDeltaToleranceValue { get; set; }

        decimal LeftWheelMinOutputCurrentValue { get; set; }

        decimal LeftWheelOutputKpValue { get; set; }

        decimal LeftWheelOutputKiValue { get; set; }

        decimal LeftWheelOutputKdValue { get; set; }

        decimal LeftWheelMinDutyCycleValue { get; set; }

        decimal LeftWheelMaxDutyCycleValue { get; set; }

        decimal RightWheelTimeoutValue { get; set; }

        decimal RightWheelAngleDeltaToleranceValue { get; set; }

        decimal RightWheelMinOutputCurrentValue { get; set; }

        decimal RightWheelOutputKpValue { get; set; }

        decimal RightWheelOutputKiValue { get; set; }

        decimal RightWheelOutputKdValue { get; set; }

        decimal RightWheelMinDutyCycleValue { get; set; }

        decimal RightWheelMaxDutyCycleValue { get; set; }

        decimal LeftWingTimeoutValue { get; set; }

        decimal LeftWingAngleDeltaToleranceValue { get; set; }

        decimal RightWingTimeoutValue { get; set; }

        decimal RightWingAngleDeltaToleranceValue { get; set; }

        /// <summary>
        /// A single value with no left or right counterpart, unlike the per-wheel settings around
        /// it.
        /// </summary>
        decimal RelativeOverSteerValue { get; set; }

        decimal LatchMinOutputCurrentValue { get; set; }

        decimal LatchRampTimeValue { get; set; }

        decimal LatchDutyCycleValue { get; set; }
    }
}
