/*
 * Keeps a local copy of 64 device parameters (bus flags, baud rates, output currents, duty cycles,
 * PID gains, timeouts, angle limits) and exposes each one as a bindable property. The constructor
 * builds a NumericParameter for each setting through ParameterFactory, adds it to the inherited
 * Parameters list and attaches one shared ValueUpdated handler. When a parameter reports a value,
 * the handler switches on its descriptor id, stores the value in the matching backing field and
 * raises a property-changed notification. In the other direction, each property setter passes its
 * new value and its own parameter to the inherited Set.
 */
using Common.Tools;
using Velmezo.SD7.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace Velmezo.SD7.Parameters.RestrictedParameters;

/// <summary>
/// Each setting lives in five places that only the ParameterId and matching names tie together: the
/// parameter field, the value field, the factory call, the switch case and the property. Nothing
/// checks at compile time that a property hands Set the parameter whose id fills its field, so a
/// new setting must be added consistently in all five places.
/// </summary>
public class RestrictedParameterContainer : ParameterContainer, IRestrictedParameter
{
    /// <summary>
    /// Handles to the parameters this container registers, one per setting, each assigned once in
    /// the constructor. Each handle has two roles: its ValueUpdated event feeds the value fields
    /// below, and its property setter passes it to Set. This first group of five covers the vt bus:
    /// a timeout, three on/off flags and a baud rate.
    /// </summary>
    private readonly NumericParameter _vtTimeoutParameter;
    private readonly NumericParameter _vtBusEnabledParameter;
    private readonly NumericParameter _vtTerminatorEnabledParameter;
    private readonly NumericParameter _vtJcaProtocolEnabledParameter;
    private readonly NumericParameter _vtBaudRateParameter;
    /// <summary>
    /// The broadcast bus group repeats the vt group without a timeout: three flags created as
    /// ParameterType.Bit and one baud rate.
    /// </summary>
    private readonly NumericParameter _broadcastBusEnabledParameter;
    private readonly NumericParameter _broadcastTerminatorEnabledParameter;
    private readonly NumericParameter _broadcastJcaProtocolEnabledParameter;
    private readonly NumericParameter _broadcastBaudRateParameter;
    /// <summary>
    /// The down-pressure output group has a ramp time and a model lift time where the tine, pitch
    /// and wheel groups have PID gains and sensor settings.
    /// </summary>
    private readonly NumericParameter _downPressureMinOutputCurrentParameter;
    private readonly NumericParameter _downPressureRampTimeParameter;
    private readonly NumericParameter _downPressureMinDutyCycleParameter;
    private readonly NumericParameter _downPressureMaxDutyCycleParameter;
    private readonly NumericParameter _downPressureModelLiftTimeParameter;
    /// <summary>
    /// Tine group: sensor timeout and angle tolerance, then output minimum current, three PID
    /// gains, a deadzone, duty-cycle limits and a phase time, which the pitch and wheel groups
    /// lack.
    /// </summary>
    private readonly NumericParameter _tineTimeoutParameter;
    private readonly NumericParameter _tineAngleDeltaToleranceParameter;
    private readonly NumericParameter _tineMinOutputCurrentParameter;
    private readonly NumericParameter _tineOutputKpParameter;
    private readonly NumericParameter _tineOutputKiParameter;
    private readonly NumericParameter _tineOutputKdParameter;
    private readonly NumericParameter _tinePidDeadzoneParameter;
    private readonly NumericParameter _tineMinDutyCycleParameter;
    private readonly NumericParameter _tineMaxDutyCycleParameter;
    private readonly NumericParameter _tinePhaseTimeParameter;
    /// <summary>
    /// Pitch, left wheel and right wheel each repeat the same nine settings in the same order as
    /// the tine group minus the phase time. A new per-axis setting has to be added to every one of
    /// these groups in the same way.
    /// </summary>
    private readonly NumericParameter _pitchTimeoutParameter;
    private readonly NumericParameter _pitchAngleDeltaToleranceParameter;
    private readonly NumericParameter _pitchMinOutputCurrentParameter;
    private readonly NumericParameter _pitchOutputKpParameter;
    private readonly NumericParameter _pitchOutputKiParameter;
    private readonly NumericParameter _pitchOutputKdParameter;
    private readonly NumericParameter _pitchPidDeadzoneParameter;
    private readonly NumericParameter _pitchMinDutyCycleParameter;
    private readonly NumericParameter _pitchMaxDutyCycleParameter;
    /// <summary>
    /// Left wheel group, same layout as pitch.
    /// </summary>
    private readonly NumericParameter _leftWheelTimeoutParameter;
    private readonly NumericParameter _leftWheelAngleDeltaToleranceParameter;
    private readonly NumericParameter _leftWheelMinOutputCurrentParameter;
    private readonly NumericParameter _leftWheelOutputKpParameter;
    private readonly NumericParameter _leftWheelOutputKiParameter;
    private readonly NumericParameter _leftWheelOutputKdParameter;
    private readonly NumericParameter _leftWheelPidDeadzoneParameter;
    private readonly NumericParameter _leftWheelMinDutyCycleParameter;
    private readonly NumericParameter _leftWheelMaxDutyCycleParameter;
    /// <summary>
    /// Right wheel group, same layout as left wheel.
    /// </summary>
    private readonly NumericParameter _rightWheelTimeoutParameter;
    private readonly NumericParameter _rightWheelAngleDeltaToleranceParameter;
    private readonly NumericParameter _rightWheelMinOutputCurrentParameter;
    private readonly NumericParameter _rightWheelOutputKpParameter;
    private readonly NumericParameter _rightWheelOutputKiParameter;
    private readonly NumericParameter _rightWheelOutputKdParameter;
    private readonly NumericParameter _rightWheelPidDeadzoneParameter;
    private readonly NumericParameter _rightWheelMinDutyCycleParameter;
    private readonly NumericParameter _rightWheelMaxDutyCycleParameter;
    /// <summary>
    /// Wing groups hold a timeout, an angle tolerance and a min/max angle pair. The angle pair is
    /// the only place ParameterType.SquareRoot is used.
    /// </summary>
    private readonly NumericParameter _leftWingTimeoutParameter;
    private readonly NumericParameter _leftWingAngleDeltaToleranceParameter;
    private readonly NumericParameter _leftWingMinAngleParameter;
    private readonly NumericParameter _leftWingMaxAngleParameter;
    /// <summary>
    /// Right wing group, same four settings as the left wing.
    /// </summary>
    private readonly NumericParameter _rightWingTimeoutParameter;
    private readonly NumericParameter _rightWingAngleDeltaToleranceParameter;
    private readonly NumericParameter _rightWingMinAngleParameter;
    private readonly NumericParameter _rightWingMaxAngleParameter;
    /// <summary>
    /// Steering setting. It is the only parameter created with ParameterType.Int16.
    /// </summary>
    private readonly NumericParameter _relativeOverSteerParameter;
    /// <summary>
    /// Latch output group: minimum current, ramp time and a single duty-cycle value backed by the
    /// max_output_duty_cycle id.
    /// </summary>
    private readonly NumericParameter _latchMinOutputCurrentParameter;
    private readonly NumericParameter _latchRampTimeParameter;
    private readonly NumericParameter _latchDutyCycleParameter;
    /// <summary>
    /// Standalone trace duration setting. It comes last in every list in the class: fields, factory
    /// calls, registrations, switch cases and properties.
    /// </summary>
    private readonly NumericParameter _pidTraceDurationParameter;

    #region Container Parameters

    /// <summary>
    /// Backing fields returned by the property getters. Each keeps its initializer until its
    /// parameter first raises ValueUpdated, so these numbers are what bindings show before any
    /// value has arrived. For example, VtTimeoutValue reads 3000 until vt_timeout reports and the
    /// handler overwrites it with GetDecimalValue.
    /// </summary>
    private decimal _vtTimeoutValue = 3000;
    /// <summary>
    /// Fields without an initializer start at the C# default: false for these flags and 0 for the
    /// decimals further down.
    /// </summary>
    private bool _vtBusEnabledValue;
    private bool _vtTerminatorEnabledValue;
    private bool _vtJcaProtocolEnabledValue;
    /// <summary>
    /// Starts at 250000 and keeps that value until the first update of vt__baud_rate replaces it.
    /// </summary>
    private decimal _vtBaudRateValue = 250000;
    /// <summary>
    /// Broadcast flags start false and the broadcast baud rate starts at 250000, the same defaults
    /// as the vt group.
    /// </summary>
    private bool _broadcastBusEnabledValue;
    private bool _broadcastTerminatorEnabledValue;
    private bool _broadcastJcaProtocolEnabledValue;
    private decimal _broadcastBaudRateValue = 250000;
    /// <summary>
    /// Down-pressure current starts at 20 and ramp time at 500. Its duty-cycle limits and model
    /// lift time start at 0.
    /// </summary>
    private decimal _downPressureMinOutputCurrentValue = 20;
    private decimal _downPressureRampTimeValue = 500;
    private decimal _downPressureMinDutyCycleValue;
    private decimal _downPressureMaxDutyCycleValue;
    private decimal _downPressureModelLiftTimeValue;
    /// <summary>
    /// The tine, pitch and wheel groups share one initial profile: timeout 5000, angle tolerance 5,
    /// minimum output current 20 and Kp 1. Ki, Kd, deadzone, duty-cycle limits and the tine phase
    /// time start at 0.
    /// </summary>
    private decimal _tineTimeoutValue = 5000;
    private decimal _tineAngleDeltaToleranceValue = 5;
    private decimal _tineMinOutputCurrentValue = 20;
    private decimal _tineOutputKpValue = 1;
    private decimal _tineOutputKiValue;
    private decimal _tineOutputKdValue;
    private decimal _tinePidDeadzoneValue;
    private decimal _tineMinDutyCycleValue;
    private decimal _tineMaxDutyCycleValue;
    private decimal _tinePhaseTimeValue;
    private decimal _pitchTimeoutValue = 5000;
    private decimal _pitchAngleDeltaToleranceValue = 5;
    private decimal _pitchMinOutputCurrentValue = 20;
    private decimal _pitchOutputKpValue = 1;
    private decimal _pitchOutputKiValue;
    private decimal _pitchOutputKdValue;
    private decimal _pitchPidDeadzoneValue;
    private decimal _pitchMinDutyCycleValue;
    private decimal _pitchMaxDutyCycleValue;
    /// <summary>
    /// Left and right wheel defaults repeat the tine and pitch profile exactly.
    /// </summary>
    private decimal _leftWheelTimeoutValue = 5000;
    private decimal _leftWheelAngleDeltaToleranceValue = 5;
    private decimal _leftWheelMinOutputCurrentValue = 20;
    private decimal _leftWheelOutputKpValue = 1;
    private decimal _leftWheelOutputKiValue;
    private decimal _leftWheelOutputKdValue;
    private decimal _leftWheelPidDeadzoneValue;
    private decimal _leftWheelMinDutyCycleValue;
    private decimal _leftWheelMaxDutyCycleValue;
    private decimal _rightWheelTimeoutValue = 5000;
    private decimal _rightWheelAngleDeltaToleranceValue = 5;
    private decimal _rightWheelMinOutputCurrentValue = 20;
    private decimal _rightWheelOutputKpValue = 1;
    private decimal _rightWheelOutputKiValue;
    private decimal _rightWheelOutputKdValue;
    private decimal _rightWheelPidDeadzoneValue;
    private decimal _rightWheelMinDutyCycleValue;
    private decimal _rightWheelMaxDutyCycleValue;
    /// <summary>
    /// Wing timeouts and angle tolerances both start at 5. The min/max angles start at 0 until the
    /// wing parameters report.
    /// </summary>
    private decimal _leftWingTimeoutValue = 5;
    private decimal _leftWingAngleDeltaToleranceValue = 5;
    /// <summary>
    /// Max is declared before min here, the reverse of the parameter fields and properties.
    /// Declaration order of these fields has no effect on behaviour because none has an
    /// initializer.
    /// </summary>
    private decimal _leftWingMaxAngleValue;
    private decimal _leftWingMinAngleValue;
    private decimal _rightWingTimeoutValue = 5;
    private decimal _rightWingAngleDeltaToleranceValue = 5;
    private decimal _rightWingMinAngleValue;
    private decimal _rightWingMaxAngleValue;
    /// <summary>
    /// Relative over-steer starts at 10. The latch current and ramp time reuse the 20 and 500
    /// defaults of the down-pressure output, and its duty cycle and the trace duration start at 0.
    /// </summary>
    private decimal _relativeOverSteerValue = 10;
    private decimal _latchMinOutputCurrentValue = 20;
    private decimal _latchRampTimeValue = 500;
    private decimal _latchDutyCycleValue;
    private decimal _pidTraceDurationValue;
    #endregion

    /// <summary>
    /// Passes the device, the connection and PollingPriority.Low to the base container, then
    /// builds, registers and subscribes every parameter. The three phases must stay in this order:
    /// the subscription loop at the end only sees what is already in Parameters, so a parameter
    /// added after it would never update its backing field.
    /// </summary>
    public RestrictedParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection) : base(device, deviceConnection, PollingPriority.Low)
    {
        // Each NumParam call takes a ParameterType, the ParameterId that the update switch
        // dispatches on, a name string and, for most entries, an integer and a unit string. The
        // ParameterId here must equal the case label in OnParameterOnValueUpdated; otherwise the
        // update writes the wrong field, or it reaches the default case and throws.
        _vtTimeoutParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.vt_timeout, "VtTimeout", 3, "seconds");
        // Flags are created with ParameterType.Bit and no integer or unit argument. Their values
        // are read back through Convert.ToBoolean rather than GetDecimalValue.
        _vtBusEnabledParameter = ParameterFactory.NumParam(ParameterType.Bit, ParameterId.vt__bus_enabled, "VtBusEnabled");
        _vtTerminatorEnabledParameter = ParameterFactory.NumParam(ParameterType.Bit, ParameterId.vt__terminator_enabled, "VtTerminatorEnabled");
        _vtJcaProtocolEnabledParameter = ParameterFactory.NumParam(ParameterType.Bit, ParameterId.vt__jca_protocol_enabled, "VtJCAProtocolEnabled");
        // Baud-rate entries pass neither the integer nor a unit argument, unlike the timeout above
        // them.
        _vtBaudRateParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.vt__baud_rate, "VtBaudRate");
        _broadcastBusEnabledParameter = ParameterFactory.NumParam(ParameterType.Bit, ParameterId.broadcast__bus_enabled, "BroadcastBusEnabled");
        _broadcastTerminatorEnabledParameter = ParameterFactory.NumParam(ParameterType.Bit, ParameterId.broadcast__terminator_enabled, "BroadcastTerminatorEnabled");
        _broadcastJcaProtocolEnabledParameter = ParameterFactory.NumParam(ParameterType.Bit, ParameterId.broadcast__jca_protocol_enabled, "BroadcastJCAProtocolEnabled");
        _broadcastBaudRateParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.broadcast__baud_rate, "BroadcastBaudRate");
        // Every minimum-current entry is Uint8 with "mA" as its unit. The down-pressure, tine,
        // pitch and wheel currents pass 0 as the integer; the latch current further down passes 1.
        _downPressureMinOutputCurrentParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.down_pressure_output__min_output_current, "DownPressureMinOutputCurrent", 0, "mA");
        // Ramp time and model lift time carry 3 and "seconds" like the timeouts. Ramp time is
        // Uint16 while model lift time is Uint8.
        _downPressureRampTimeParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.down_pressure_output__ramp_time, "DownPressureRampTime", 3, "seconds");
        _downPressureMinDutyCycleParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.down_pressure_output__min_output_duty_cycle, "DownPressureMinDutyCycle", 1);
        _downPressureMaxDutyCycleParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.down_pressure_output__max_output_duty_cycle, "DownPressureMaxDutyCycle", 1);
        _downPressureModelLiftTimeParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.down_pressure_output__model_lift_time, "DownPressureModelLiftTime", 3, "seconds");
        // The tine, pitch, wheel and wing sensor timeouts are all Uint8 with 3 and "seconds",
        // whereas the vt timeout above is Uint16.
        _tineTimeoutParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.tine_sensor__timeout, "TineTimeout", 3, "seconds");
        // Angle tolerances are Uint8 with 1 and the degree sign as their unit.
        _tineAngleDeltaToleranceParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.tine_sensor__angle_delta_tolerance, "TineAngleDeltaTolerance", 1, "°");
        _tineMinOutputCurrentParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.tine_output__min_output_current, "TineMinOutputCurrent", 0, "mA");
        // PID gains use ParameterType.Float and pass 3 with no unit. Their decimal backing fields
        // receive whatever GetDecimalValue returns for them.
        _tineOutputKpParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.tine_output__Kp, "TineOutputKp", 3);
        _tineOutputKiParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.tine_output__Ki, "TineOutputKi", 3);
        _tineOutputKdParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.tine_output__Kd, "TineOutputKd", 3);
        // Deadzones are Uint16 with 3, and duty-cycle limits are Uint16 with 1. The same pattern
        // repeats unchanged in the pitch and wheel groups.
        _tinePidDeadzoneParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.tine_output__pid_deadzone, "TinePidDeadzone", 3);
        _tineMinDutyCycleParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.tine_output__min_output_duty_cycle, "TineMinDutyCycle", 1);
        _tineMaxDutyCycleParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.tine_output__max_output_duty_cycle, "TineMaxDutyCycle", 1);
        // Phase time exists only for the tine group, so pitch and wheels have no matching field,
        // case or property.
        _tinePhaseTimeParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.tine_output__phase_time, "TinePhaseTime", 3, "seconds");
        _pitchTimeoutParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.pitch_sensor__timeout, "PitchTimeout", 3, "seconds");
        _pitchAngleDeltaToleranceParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.pitch_sensor__angle_delta_tolerance, "PitchAngleDeltaTolerance", 1, "°");
        _pitchMinOutputCurrentParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.pitch_output__min_output_current, "PitchMinOutputCurrent", 0, "mA");
        _pitchOutputKpParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.pitch_output__Kp, "PitchOutputKp", 3);
        _pitchOutputKiParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.pitch_output__Ki, "PitchOutputKi", 3);
        _pitchOutputKdParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.pitch_output__Kd, "PitchOutputKd", 3);
        _pitchPidDeadzoneParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.pitch_output__pid_deadzone, "PitchPidDeadzone", 3);
        _pitchMinDutyCycleParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.pitch_output__min_output_duty_cycle, "PitchMinDutyCycle", 1);
        _pitchMaxDutyCycleParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.pitch_output__max_output_duty_cycle, "PitchMaxDutyCycle", 1);
        _leftWheelTimeoutParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.left_wheel_sensor__timeout, "LeftWheelTimeout", 3, "seconds");
        _leftWheelAngleDeltaToleranceParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.left_wheel_sensor__angle_delta_tolerance, "LeftWheelAngleDeltaTolerance", 1, "°");
        _leftWheelMinOutputCurrentParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.left_wheel_output__min_output_current, "LeftWheelMinOutputCurrent", 0, "mA");
        _leftWheelOutputKpParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.left_wheel_output__Kp, "LeftWheelOutputKp", 3);
        _leftWheelOutputKiParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.left_wheel_output__Ki, "LeftWheelOutputKi", 3);
        _leftWheelOutputKdParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.left_wheel_output__Kd, "LeftWheelOutputKd", 3);
        _leftWheelPidDeadzoneParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.left_wheel_output__pid_deadzone, "LeftWheelPidDeadzone", 3);
        _leftWheelMinDutyCycleParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.left_wheel_output__min_output_duty_cycle, "LeftWheelMinDutyCycle", 1);
        _leftWheelMaxDutyCycleParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.left_wheel_output__max_output_duty_cycle, "LeftWheelMaxDutyCycle", 1);
        _rightWheelTimeoutParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.right_wheel_sensor__timeout, "RightWheelTimeout", 3, "seconds");
        _rightWheelAngleDeltaToleranceParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.right_wheel_sensor__angle_delta_tolerance, "RightWheelAngleDeltaTolerance", 1, "°");
        _rightWheelMinOutputCurrentParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.right_wheel_output__min_output_current, "RightWheelMinOutputCurrent", 0, "mA");
        _rightWheelOutputKpParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.right_wheel_output__Kp, "RightWheelOutputKp", 3);
        _rightWheelOutputKiParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.right_wheel_output__Ki, "RightWheelOutputKi", 3);
        _rightWheelOutputKdParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.right_wheel_output__Kd, "RightWheelOutputKd", 3);
        _rightWheelPidDeadzoneParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.right_wheel_output__pid_deadzone, "RightWheelPidDeadzone", 3);
        _rightWheelMinDutyCycleParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.right_wheel_output__min_output_duty_cycle, "RightWheelMinDutyCycle", 1);
        _rightWheelMaxDutyCycleParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.right_wheel_output__max_output_duty_cycle, "RightWheelMaxDutyCycle", 1);
        _leftWingTimeoutParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.left_wing_sensor__timeout, "LeftWingTimeout", 3, "seconds");
        _leftWingAngleDeltaToleranceParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.left_wing_sensor__angle_delta_tolerance, "LeftWingAngleDeltaTolerance", 1, "°");
        // Wing angle limits are the only entries created with ParameterType.SquareRoot. Their
        // values still reach the fields through GetDecimalValue, with no special handling in this
        // class.
        _leftWingMinAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.left_wing_sensor__min_angle, "LeftWingMinAngle", 1);
        _leftWingMaxAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.left_wing_sensor__max_angle, "LeftWingMaxAngle", 1);
        _rightWingTimeoutParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.right_wing_sensor__timeout, "RightWingTimeout", 3, "seconds");
        _rightWingAngleDeltaToleranceParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.right_wing_sensor__angle_delta_tolerance, "RightWingAngleDeltaTolerance", 1, "°");
        _rightWingMinAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.right_wing_sensor__min_angle, "RightWingMinAngle", 1);
        _rightWingMaxAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.right_wing_sensor__max_angle, "RightWingMaxAngle", 1);
        // The only entry created with ParameterType.Int16; every other parameter is Bit, Uint8,
        // Uint16, Float or SquareRoot.
        _relativeOverSteerParameter = ParameterFactory.NumParam(ParameterType.Int16, ParameterId.steering_control__relative_over_steer, "RelativeOverSteer", 1);
        // Latch minimum current passes 1 where the other minimum-current entries pass 0.
        _latchMinOutputCurrentParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.latch_output__min_output_current, "LatchMinOutputCurrent", 1, "mA");
        _latchRampTimeParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.latch_output__ramp_time, "LatchRampTime", 3, "seconds");
        // The name says LatchDutyCycle, but the parameter is built from
        // latch_output__max_output_duty_cycle. The switch case and the property use that same id
        // and handle, so the three stay consistent.
        _latchDutyCycleParameter = ParameterFactory.NumParam(ParameterType.Uint16, ParameterId.latch_output__max_output_duty_cycle, "LatchDutyCycle", 1);
        // Trace duration is Uint8 with 1 and no unit.
        _pidTraceDurationParameter = ParameterFactory.NumParam(ParameterType.Uint8, ParameterId.pid_trace_duration, "PidTraceDuration", 1);
        // Registers all 64 parameters with the inherited Parameters collection, in field
        // declaration order. Registration is what makes a parameter visible to the subscription
        // loop below, so a field that is created but never added never has its backing value
        // updated.
        Parameters.Add(_vtTimeoutParameter);
        Parameters.Add(_vtBusEnabledParameter);
        Parameters.Add(_vtTerminatorEnabledParameter);
        Parameters.Add(_vtJcaProtocolEnabledParameter);
        Parameters.Add(_vtBaudRateParameter);
        Parameters.Add(_broadcastBusEnabledParameter);
        Parameters.Add(_broadcastTerminatorEnabledParameter);
        Parameters.Add(_broadcastJcaProtocolEnabledParameter);
        Parameters.Add(_broadcastBaudRateParameter);
        Parameters.Add(_downPressureMinOutputCurrentParameter);
        Parameters.Add(_downPressureRampTimeParameter);
        Parameters.Add(_downPressureMinDutyCycleParameter);
        Parameters.Add(_downPressureMaxDutyCycleParameter);
        Parameters.Add(_downPressureModelLiftTimeParameter);
        Parameters.Add(_tineTimeoutParameter);
        Parameters.Add(_tineAngleDeltaToleranceParameter);
        Parameters.Add(_tineMinOutputCurrentParameter);
        Parameters.Add(_tineOutputKpParameter);
        Parameters.Add(_tineOutputKiParameter);
        Parameters.Add(_tineOutputKdParameter);
        Parameters.Add(_tinePidDeadzoneParameter);
        Parameters.Add(_tineMinDutyCycleParameter);
        Parameters.Add(_tineMaxDutyCycleParameter);
        Parameters.Add(_tinePhaseTimeParameter);
        Parameters.Add(_pitchTimeoutParameter);
        Parameters.Add(_pitchAngleDeltaToleranceParameter);
        Parameters.Add(_pitchMinOutputCurrentParameter);
        Parameters.Add(_pitchOutputKpParameter);
        Parameters.Add(_pitchOutputKiParameter);
        Parameters.Add(_pitchOutputKdParameter);
        Parameters.Add(_pitchPidDeadzoneParameter);
        Parameters.Add(_pitchMinDutyCycleParameter);
        Parameters.Add(_pitchMaxDutyCycleParameter);
        Parameters.Add(_leftWheelTimeoutParameter);
        Parameters.Add(_leftWheelAngleDeltaToleranceParameter);
        Parameters.Add(_leftWheelMinOutputCurrentParameter);
        Parameters.Add(_leftWheelOutputKpParameter);
        Parameters.Add(_leftWheelOutputKiParameter);
        Parameters.Add(_leftWheelOutputKdParameter);
        Parameters.Add(_leftWheelPidDeadzoneParameter);
        Parameters.Add(_leftWheelMinDutyCycleParameter);
        Parameters.Add(_leftWheelMaxDutyCycleParameter);
        Parameters.Add(_rightWheelTimeoutParameter);
        Parameters.Add(_rightWheelAngleDeltaToleranceParameter);
        Parameters.Add(_rightWheelMinOutputCurrentParameter);
        Parameters.Add(_rightWheelOutputKpParameter);
        Parameters.Add(_rightWheelOutputKiParameter);
        Parameters.Add(_rightWheelOutputKdParameter);
        Parameters.Add(_rightWheelPidDeadzoneParameter);
        Parameters.Add(_rightWheelMinDutyCycleParameter);
        Parameters.Add(_rightWheelMaxDutyCycleParameter);
        Parameters.Add(_leftWingTimeoutParameter);
        Parameters.Add(_leftWingAngleDeltaToleranceParameter);
        Parameters.Add(_leftWingMinAngleParameter);
        Parameters.Add(_leftWingMaxAngleParameter);
        Parameters.Add(_rightWingTimeoutParameter);
        Parameters.Add(_rightWingAngleDeltaToleranceParameter);
        Parameters.Add(_rightWingMinAngleParameter);
        Parameters.Add(_rightWingMaxAngleParameter);
        Parameters.Add(_relativeOverSteerParameter);
        Parameters.Add(_latchMinOutputCurrentParameter);
        Parameters.Add(_latchRampTimeParameter);
        Parameters.Add(_latchDutyCycleParameter);
        Parameters.Add(_pidTraceDurationParameter);

        // Sets two inherited container members once during construction: RequestUpdate to false
        // and ContainerType to ContainerId.Restricted.
        RequestUpdate = false;
        ContainerType = ContainerId.Restricted;

        // OfType keeps only NumericParameter entries, so any other kind of entry in Parameters is
        // skipped. All 64 entries added above are NumericParameter, so each of them gets a handler
        // here. Every subscribed id therefore needs a case in the switch, because the default
        // branch throws.
        foreach (var parameter in Parameters.OfType<NumericParameter>())
        {
            // The same method is attached to every parameter, so the handler tells the updates
            // apart only by the sender and its descriptor id.
            parameter.ValueUpdated += OnParameterOnValueUpdated;
        }
    }

    /// <summary>
    /// Shared ValueUpdated handler for all parameters in the container. It copies the sender's
    /// current value into the matching backing field and raises property-changed for the matching
    /// property, so a new parameter value reaches bindings. It writes the field directly instead of
    /// through the property setter, so this path never calls Set.
    /// </summary>
    private void OnParameterOnValueUpdated(object sender, uint u)
    {
        // The pattern both checks the sender's type and binds it as param for the switch.
        if (sender is not NumericParameter param)
        {
            // Returning here leaves every field unchanged and raises no notification.
            return;
        }

        // Descriptor.Id is cast to ParameterId and matched against the ids used in the
        // constructor. Each case writes one field and names one property, and the nameof target
        // must be the property whose getter returns that field; otherwise bindings refresh a
        // property whose value did not change.
        switch ((ParameterId)param.Descriptor.Id)
        {
            // Numeric cases like this one read GetDecimalValue, while the six flag cases read
            // param.Value.
            case ParameterId.vt_timeout:
                _vtTimeoutValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(VtTimeoutValue));
                // Every case ends with break and none falls through, so one update changes one
                // field and raises one notification.
                break;
            // The six flag cases pass param.Value to Convert.ToBoolean. For a numeric value this
            // gives false for 0 and true for any nonzero value; for example, 1 gives true.
            case ParameterId.vt__bus_enabled:
                _vtBusEnabledValue = Convert.ToBoolean(param.Value);
                FirePropertyChangedEvent(nameof(VtBusEnabledValue));
                break;
            case ParameterId.vt__terminator_enabled:
                _vtTerminatorEnabledValue = Convert.ToBoolean(param.Value);
                FirePropertyChangedEvent(nameof(VtTerminatorEnabledValue));
                break;
            case ParameterId.vt__jca_protocol_enabled:
                _vtJcaProtocolEnabledValue = Convert.ToBoolean(param.Value);
                // The property spells JCA in capitals while the field uses Jca. nameof keeps the
                // notification tied to the property's real name.
                FirePropertyChangedEvent(nameof(VtJCAProtocolEnabledValue));
                break;
            case ParameterId.vt__baud_rate:
                _vtBaudRateValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(VtBaudRateValue));
                break;
            // Broadcast cases mirror the vt cases: flags through Convert.ToBoolean, and the baud
            // rate through GetDecimalValue.
            case ParameterId.broadcast__bus_enabled:
                _broadcastBusEnabledValue = Convert.ToBoolean(param.Value);
                FirePropertyChangedEvent(nameof(BroadcastBusEnabledValue));
                break;
            case ParameterId.broadcast__terminator_enabled:
                _broadcastTerminatorEnabledValue = Convert.ToBoolean(param.Value);
                FirePropertyChangedEvent(nameof(BroadcastTerminatorEnabledValue));
                break;
            case ParameterId.broadcast__jca_protocol_enabled:
                _broadcastJcaProtocolEnabledValue = Convert.ToBoolean(param.Value);
                FirePropertyChangedEvent(nameof(BroadcastJCAProtocolEnabledValue));
                break;
            case ParameterId.broadcast__baud_rate:
                _broadcastBaudRateValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(BroadcastBaudRateValue));
                break;
            // From here on, every case follows the same two steps: read GetDecimalValue into the
            // decimal field, then notify that field's property.
            case ParameterId.down_pressure_output__min_output_current:
                _downPressureMinOutputCurrentValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(DownPressureMinOutputCurrentValue));
                break;
            case ParameterId.down_pressure_output__ramp_time:
                _downPressureRampTimeValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(DownPressureRampTimeValue));
                break;
            case ParameterId.down_pressure_output__min_output_duty_cycle:
                _downPressureMinDutyCycleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(DownPressureMinDutyCycleValue));
                break;
            case ParameterId.down_pressure_output__max_output_duty_cycle:
                _downPressureMaxDutyCycleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(DownPressureMaxDutyCycleValue));
                break;
            case ParameterId.down_pressure_output__model_lift_time:
                _downPressureModelLiftTimeValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(DownPressureModelLiftTimeValue));
                break;
            // Tine cases follow the same order as the tine fields, including the phase time that
            // the other axes lack.
            case ParameterId.tine_sensor__timeout:
                _tineTimeoutValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TineTimeoutValue));
                break;
            case ParameterId.tine_sensor__angle_delta_tolerance:
                _tineAngleDeltaToleranceValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TineAngleDeltaToleranceValue));
                break;
            case ParameterId.tine_output__min_output_current:
                _tineMinOutputCurrentValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TineMinOutputCurrentValue));
                break;
            // The Kp, Ki and Kd cases store the Float parameters as decimal through
            // GetDecimalValue, exactly like the integer settings.
            case ParameterId.tine_output__Kp:
                _tineOutputKpValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TineOutputKpValue));
                break;
            case ParameterId.tine_output__Ki:
                _tineOutputKiValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TineOutputKiValue));
                break;
            case ParameterId.tine_output__Kd:
                _tineOutputKdValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TineOutputKdValue));
                break;
            case ParameterId.tine_output__pid_deadzone:
                _tinePidDeadzoneValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TinePidDeadzoneValue));
                break;
            case ParameterId.tine_output__min_output_duty_cycle:
                _tineMinDutyCycleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TineMinDutyCycleValue));
                break;
            case ParameterId.tine_output__max_output_duty_cycle:
                _tineMaxDutyCycleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TineMaxDutyCycleValue));
                break;
            case ParameterId.tine_output__phase_time:
                _tinePhaseTimeValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TinePhaseTimeValue));
                break;
            // The pitch, left wheel and right wheel blocks below repeat the tine block minus phase
            // time. Each case must name its own axis's field and property.
            case ParameterId.pitch_sensor__timeout:
                _pitchTimeoutValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PitchTimeoutValue));
                break;
            case ParameterId.pitch_sensor__angle_delta_tolerance:
                _pitchAngleDeltaToleranceValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PitchAngleDeltaToleranceValue));
                break;
            case ParameterId.pitch_output__min_output_current:
                _pitchMinOutputCurrentValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PitchMinOutputCurrentValue));
                break;
            case ParameterId.pitch_output__Kp:
                _pitchOutputKpValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PitchOutputKpValue));
                break;
            case ParameterId.pitch_output__Ki:
                _pitchOutputKiValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PitchOutputKiValue));
                break;
            case ParameterId.pitch_output__Kd:
                _pitchOutputKdValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PitchOutputKdValue));
                break;
            case ParameterId.pitch_output__pid_deadzone:
                _pitchPidDeadzoneValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PitchPidDeadzoneValue));
                break;
            case ParameterId.pitch_output__min_output_duty_cycle:
                _pitchMinDutyCycleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PitchMinDutyCycleValue));
                break;
            case ParameterId.pitch_output__max_output_duty_cycle:
                _pitchMaxDutyCycleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PitchMaxDutyCycleValue));
                break;
            case ParameterId.left_wheel_sensor__timeout:
                _leftWheelTimeoutValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWheelTimeoutValue));
                break;
            case ParameterId.left_wheel_sensor__angle_delta_tolerance:
                _leftWheelAngleDeltaToleranceValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWheelAngleDeltaToleranceValue));
                break;
            case ParameterId.left_wheel_output__min_output_current:
                _leftWheelMinOutputCurrentValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWheelMinOutputCurrentValue));
                break;
            case ParameterId.left_wheel_output__Kp:
                _leftWheelOutputKpValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWheelOutputKpValue));
                break;
            case ParameterId.left_wheel_output__Ki:
                _leftWheelOutputKiValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWheelOutputKiValue));
                break;
            case ParameterId.left_wheel_output__Kd:
                _leftWheelOutputKdValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWheelOutputKdValue));
                break;
            case ParameterId.left_wheel_output__pid_deadzone:
                _leftWheelPidDeadzoneValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWheelPidDeadzoneValue));
                break;
            case ParameterId.left_wheel_output__min_output_duty_cycle:
                _leftWheelMinDutyCycleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWheelMinDutyCycleValue));
                break;
            case ParameterId.left_wheel_output__max_output_duty_cycle:
                _leftWheelMaxDutyCycleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWheelMaxDutyCycleValue));
                break;
            case ParameterId.right_wheel_sensor__timeout:
                _rightWheelTimeoutValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWheelTimeoutValue));
                break;
            case ParameterId.right_wheel_sensor__angle_delta_tolerance:
                _rightWheelAngleDeltaToleranceValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWheelAngleDeltaToleranceValue));
                break;
            case ParameterId.right_wheel_output__min_output_current:
                _rightWheelMinOutputCurrentValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWheelMinOutputCurrentValue));
                break;
            case ParameterId.right_wheel_output__Kp:
                _rightWheelOutputKpValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWheelOutputKpValue));
                break;
            case ParameterId.right_wheel_output__Ki:
                _rightWheelOutputKiValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWheelOutputKiValue));
                break;
            case ParameterId.right_wheel_output__Kd:
                _rightWheelOutputKdValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWheelOutputKdValue));
                break;
            case ParameterId.right_wheel_output__pid_deadzone:
                _rightWheelPidDeadzoneValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWheelPidDeadzoneValue));
                break;
            case ParameterId.right_wheel_output__min_output_duty_cycle:
                _rightWheelMinDutyCycleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWheelMinDutyCycleValue));
                break;
            case ParameterId.right_wheel_output__max_output_duty_cycle:
                _rightWheelMaxDutyCycleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWheelMaxDutyCycleValue));
                break;
            // Wing cases cover the timeout, the tolerance and the two SquareRoot angle limits.
            case ParameterId.left_wing_sensor__timeout:
                _leftWingTimeoutValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWingTimeoutValue));
                break;
            case ParameterId.left_wing_sensor__angle_delta_tolerance:
                _leftWingAngleDeltaToleranceValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWingAngleDeltaToleranceValue));
                break;
            // The SquareRoot wing angles take the same GetDecimalValue path as every other numeric
            // case; there is no special handling here.
            case ParameterId.left_wing_sensor__min_angle:
                _leftWingMinAngleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWingMinAngleValue));
                break;
            case ParameterId.left_wing_sensor__max_angle:
                _leftWingMaxAngleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWingMaxAngleValue));
                break;
            case ParameterId.right_wing_sensor__timeout:
                _rightWingTimeoutValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWingTimeoutValue));
                break;
            case ParameterId.right_wing_sensor__angle_delta_tolerance:
                _rightWingAngleDeltaToleranceValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWingAngleDeltaToleranceValue));
                break;
            case ParameterId.right_wing_sensor__min_angle:
                _rightWingMinAngleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWingMinAngleValue));
                break;
            case ParameterId.right_wing_sensor__max_angle:
                _rightWingMaxAngleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWingMaxAngleValue));
                break;
            // The steering case stores the Int16 parameter through GetDecimalValue into a decimal
            // field.
            case ParameterId.steering_control__relative_over_steer:
                _relativeOverSteerValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RelativeOverSteerValue));
                break;
            // Latch cases update current, ramp time and the single duty-cycle value backed by the
            // max duty-cycle id.
            case ParameterId.latch_output__min_output_current:
                _latchMinOutputCurrentValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LatchMinOutputCurrentValue));
                break;
            case ParameterId.latch_output__ramp_time:
                _latchRampTimeValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LatchRampTimeValue));
                break;
            case ParameterId.latch_output__max_output_duty_cycle:
                _latchDutyCycleValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LatchDutyCycleValue));
                break;
            // Last case, paired with the last registered parameter and the last property.
            case ParameterId.pid_trace_duration:
                _pidTraceDurationValue = param.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PidTraceDurationValue));
                break;
            // Any id not listed above is rejected here.
            default:
                // The ArgumentOutOfRangeException is thrown from inside the event handler, so any
                // parameter subscribed in the constructor must have a case above.
                throw new ArgumentOutOfRangeException();
        }
    }
    #region Container Property Getters/Setters
    /// <summary>
    /// Bindable properties: the getter returns the backing field and the setter calls the inherited
    /// Set with the field by reference, the new value and this setting's parameter. Each property
    /// must pass the parameter paired with its own field; passing a neighbour's would tie the value
    /// to the wrong id while the getter still shows this one.
    /// </summary>
    public decimal VtTimeoutValue { get => _vtTimeoutValue; set => Set(ref _vtTimeoutValue, value, _vtTimeoutParameter); }
    /// <summary>
    /// Flag properties use the same Set call with a bool. The update handler later refills these
    /// fields with Convert.ToBoolean.
    /// </summary>
    public bool VtBusEnabledValue { get => _vtBusEnabledValue; set => Set(ref _vtBusEnabledValue, value, _vtBusEnabledParameter); }
    public bool VtTerminatorEnabledValue { get => _vtTerminatorEnabledValue; set => Set(ref _vtTerminatorEnabledValue, value, _vtTerminatorEnabledParameter); }
    public bool VtJCAProtocolEnabledValue { get => _vtJcaProtocolEnabledValue; set => Set(ref _vtJcaProtocolEnabledValue, value, _vtJcaProtocolEnabledParameter); }
    /// <summary>
    /// The baud-rate property starts by returning the 250000 initializer until vt__baud_rate
    /// updates.
    /// </summary>
    public decimal VtBaudRateValue { get => _vtBaudRateValue; set => Set(ref _vtBaudRateValue, value, _vtBaudRateParameter); }
    public bool BroadcastBusEnabledValue { get => _broadcastBusEnabledValue; set => Set(ref _broadcastBusEnabledValue, value, _broadcastBusEnabledParameter); }
    public bool BroadcastTerminatorEnabledValue { get => _broadcastTerminatorEnabledValue; set => Set(ref _broadcastTerminatorEnabledValue, value, _broadcastTerminatorEnabledParameter); }
    public bool BroadcastJCAProtocolEnabledValue { get => _broadcastJcaProtocolEnabledValue; set => Set(ref _broadcastJcaProtocolEnabledValue, value, _broadcastJcaProtocolEnabledParameter); }
    public decimal BroadcastBaudRateValue { get => _broadcastBaudRateValue; set => Set(ref _broadcastBaudRateValue, value, _broadcastBaudRateParameter); }
    /// <summary>
    /// Getters never query the parameter. They return whatever is in the backing field, written
    /// either through Set or by OnParameterOnValueUpdated.
    /// </summary>
    public decimal DownPressureMinOutputCurrentValue { get => _downPressureMinOutputCurrentValue; set => Set(ref _downPressureMinOutputCurrentValue, value, _downPressureMinOutputCurrentParameter); }
    public decimal DownPressureRampTimeValue { get => _downPressureRampTimeValue; set => Set(ref _downPressureRampTimeValue, value, _downPressureRampTimeParameter); }
    public decimal DownPressureMinDutyCycleValue { get => _downPressureMinDutyCycleValue; set => Set(ref _downPressureMinDutyCycleValue, value, _downPressureMinDutyCycleParameter); }
    public decimal DownPressureMaxDutyCycleValue { get => _downPressureMaxDutyCycleValue; set => Set(ref _downPressureMaxDutyCycleValue, value, _downPressureMaxDutyCycleParameter); }
    public decimal DownPressureModelLiftTimeValue { get => _downPressureModelLiftTimeValue; set => Set(ref _downPressureModelLiftTimeValue, value, _downPressureModelLiftTimeParameter); }
    public decimal TineTimeoutValue { get => _tineTimeoutValue; set => Set(ref _tineTimeoutValue, value, _tineTimeoutParameter); }
    public decimal TineAngleDeltaToleranceValue { get => _tineAngleDeltaToleranceValue; set => Set(ref _tineAngleDeltaToleranceValue, value, _tineAngleDeltaToleranceParameter); }
    public decimal TineMinOutputCurrentValue { get => _tineMinOutputCurrentValue; set => Set(ref _tineMinOutputCurrentValue, value, _tineMinOutputCurrentParameter); }
    /// <summary>
    /// Gain properties are decimal even though their parameters are Float. Conversion back to the
    /// parameter is left to Set.
    /// </summary>
    public decimal TineOutputKpValue { get => _tineOutputKpValue; set => Set(ref _tineOutputKpValue, value, _tineOutputKpParameter); }
    public decimal TineOutputKiValue { get => _tineOutputKiValue; set => Set(ref _tineOutputKiValue, value, _tineOutputKiParameter); }
    public decimal TineOutputKdValue { get => _tineOutputKdValue; set => Set(ref _tineOutputKdValue, value, _tineOutputKdParameter); }
    public decimal TinePidDeadzoneValue { get => _tinePidDeadzoneValue; set => Set(ref _tinePidDeadzoneValue, value, _tinePidDeadzoneParameter); }
    public decimal TineMinDutyCycleValue { get => _tineMinDutyCycleValue; set => Set(ref _tineMinDutyCycleValue, value, _tineMinDutyCycleParameter); }
    public decimal TineMaxDutyCycleValue { get => _tineMaxDutyCycleValue; set => Set(ref _tineMaxDutyCycleValue, value, _tineMaxDutyCycleParameter); }
    public decimal TinePhaseTimeValue { get => _tinePhaseTimeValue; set => Set(ref _tinePhaseTimeValue, value, _tinePhaseTimeParameter); }
    /// <summary>
    /// Pitch, wheel and wing properties repeat the same one-line pattern, each with its own field
    /// and handle.
    /// </summary>
    public decimal PitchTimeoutValue { get => _pitchTimeoutValue; set => Set(ref _pitchTimeoutValue, value, _pitchTimeoutParameter); }
    public decimal PitchAngleDeltaToleranceValue { get => _pitchAngleDeltaToleranceValue; set => Set(ref _pitchAngleDeltaToleranceValue, value, _pitchAngleDeltaToleranceParameter); }
    public decimal PitchMinOutputCurrentValue { get => _pitchMinOutputCurrentValue; set => Set(ref _pitchMinOutputCurrentValue, value, _pitchMinOutputCurrentParameter); }
    public decimal PitchOutputKpValue { get => _pitchOutputKpValue; set => Set(ref _pitchOutputKpValue, value, _pitchOutputKpParameter); }
    public decimal PitchOutputKiValue { get => _pitchOutputKiValue; set => Set(ref _pitchOutputKiValue, value, _pitchOutputKiParameter); }
    public decimal PitchOutputKdValue { get => _pitchOutputKdValue; set => Set(ref _pitchOutputKdValue, value, _pitchOutputKdParameter); }
    public decimal PitchPidDeadzoneValue { get => _pitchPidDeadzoneValue; set => Set(ref _pitchPidDeadzoneValue, value, _pitchPidDeadzoneParameter); }
    public decimal PitchMinDutyCycleValue { get => _pitchMinDutyCycleValue; set => Set(ref _pitchMinDutyCycleValue, value, _pitchMinDutyCycleParameter); }
    public decimal PitchMaxDutyCycleValue { get => _pitchMaxDutyCycleValue; set => Set(ref _pitchMaxDutyCycleValue, value, _pitchMaxDutyCycleParameter); }
    public decimal LeftWheelTimeoutValue { get => _leftWheelTimeoutValue; set => Set(ref _leftWheelTimeoutValue, value, _leftWheelTimeoutParameter); }
    public decimal LeftWheelAngleDeltaToleranceValue { get => _leftWheelAngleDeltaToleranceValue; set => Set(ref _leftWheelAngleDeltaToleranceValue, value, _leftWheelAngleDeltaToleranceParameter); }
    public decimal LeftWheelMinOutputCurrentValue { get => _leftWheelMinOutputCurrentValue; set => Set(ref _leftWheelMinOutputCurrentValue, value, _leftWheelMinOutputCurrentParameter); }
    public decimal LeftWheelOutputKpValue { get => _leftWheelOutputKpValue; set => Set(ref _leftWheelOutputKpValue, value, _leftWheelOutputKpParameter); }
    public decimal LeftWheelOutputKiValue { get => _leftWheelOutputKiValue; set => Set(ref _leftWheelOutputKiValue, value, _leftWheelOutputKiParameter); }
    public decimal LeftWheelOutputKdValue { get => _leftWheelOutputKdValue; set => Set(ref _leftWheelOutputKdValue, value, _leftWheelOutputKdParameter); }
    public decimal LeftWheelPidDeadzoneValue { get => _leftWheelPidDeadzoneValue; set => Set(ref _leftWheelPidDeadzoneValue, value, _leftWheelPidDeadzoneParameter); }
    public decimal LeftWheelMinDutyCycleValue { get => _leftWheelMinDutyCycleValue; set => Set(ref _leftWheelMinDutyCycleValue, value, _leftWheelMinDutyCycleParameter); }
    public decimal LeftWheelMaxDutyCycleValue { get => _leftWheelMaxDutyCycleValue; set => Set(ref _leftWheelMaxDutyCycleValue, value, _leftWheelMaxDutyCycleParameter); }
    public decimal RightWheelTimeoutValue { get => _rightWheelTimeoutValue; set => Set(ref _rightWheelTimeoutValue, value, _rightWheelTimeoutParameter); }
    public decimal RightWheelAngleDeltaToleranceValue { get => _rightWheelAngleDeltaToleranceValue; set => Set(ref _rightWheelAngleDeltaToleranceValue, value, _rightWheelAngleDeltaToleranceParameter); }
    public decimal RightWheelMinOutputCurrentValue { get => _rightWheelMinOutputCurrentValue; set => Set(ref _rightWheelMinOutputCurrentValue, value, _rightWheelMinOutputCurrentParameter); }
    public decimal RightWheelOutputKpValue { get => _rightWheelOutputKpValue; set => Set(ref _rightWheelOutputKpValue, value, _rightWheelOutputKpParameter); }
    public decimal RightWheelOutputKiValue { get => _rightWheelOutputKiValue; set => Set(ref _rightWheelOutputKiValue, value, _rightWheelOutputKiParameter); }
    public decimal RightWheelOutputKdValue { get => _rightWheelOutputKdValue; set => Set(ref _rightWheelOutputKdValue, value, _rightWheelOutputKdParameter); }
    public decimal RightWheelPidDeadzoneValue { get => _rightWheelPidDeadzoneValue; set => Set(ref _rightWheelPidDeadzoneValue, value, _rightWheelPidDeadzoneParameter); }
    public decimal RightWheelMinDutyCycleValue { get => _rightWheelMinDutyCycleValue; set => Set(ref _rightWheelMinDutyCycleValue, value, _rightWheelMinDutyCycleParameter); }
    public decimal RightWheelMaxDutyCycleValue { get => _rightWheelMaxDutyCycleValue; set => Set(ref _rightWheelMaxDutyCycleValue, value, _rightWheelMaxDutyCycleParameter); }
    public decimal LeftWingTimeoutValue { get => _leftWingTimeoutValue; set => Set(ref _leftWingTimeoutValue, value, _leftWingTimeoutParameter); }
    public decimal LeftWingAngleDeltaToleranceValue { get => _leftWingAngleDeltaToleranceValue; set => Set(ref _leftWingAngleDeltaToleranceValue, value, _leftWingAngleDeltaToleranceParameter); }
    /// <summary>
    /// The wing angle properties take the SquareRoot parameter handles, and the getters return the
    /// decimal stored by the handler.
    /// </summary>
    public decimal LeftWingMinAngleValue { get => _leftWingMinAngleValue; set => Set(ref _leftWingMinAngleValue, value, _leftWingMinAngleParameter); }
    public decimal LeftWingMaxAngleValue { get => _leftWingMaxAngleValue; set => Set(ref _leftWingMaxAngleValue, value, _leftWingMaxAngleParameter); }
    public decimal RightWingTimeoutValue { get => _rightWingTimeoutValue; set => Set(ref _rightWingTimeoutValue, value, _rightWingTimeoutParameter); }
    public decimal RightWingAngleDeltaToleranceValue { get => _rightWingAngleDeltaToleranceValue; set => Set(ref _rightWingAngleDeltaToleranceValue, value, _rightWingAngleDeltaToleranceParameter); }
    public decimal RightWingMinAngleValue { get => _rightWingMinAngleValue; set => Set(ref _rightWingMinAngleValue, value, _rightWingMinAngleParameter); }
    public decimal RightWingMaxAngleValue { get => _rightWingMaxAngleValue; set => Set(ref _rightWingMaxAngleValue, value, _rightWingMaxAngleParameter); }
    /// <summary>
    /// Backed by the Int16 parameter. The decimal property type itself places no range or sign
    /// limit on assigned values.
    /// </summary>
    public decimal RelativeOverSteerValue { get => _relativeOverSteerValue; set => Set(ref _relativeOverSteerValue, value, _relativeOverSteerParameter); }
    public decimal LatchMinOutputCurrentValue { get => _latchMinOutputCurrentValue; set => Set(ref _latchMinOutputCurrentValue, value, _latchMinOutputCurrentParameter); }
    public decimal LatchRampTimeValue { get => _latchRampTimeValue; set => Set(ref _latchRampTimeValue, value, _latchRampTimeParameter); }
    /// <summary>
    /// Passes the handle built from the max duty-cycle id, the same one the switch dispatches on.
    /// </summary>
    public decimal LatchDutyCycleValue { get => _latchDutyCycleValue; set => Set(ref _latchDutyCycleValue, value, _latchDutyCycleParameter); }
    /// <summary>
    /// Last property, matching the last registered parameter and the last switch case.
    /// </summary>
    public decimal PidTraceDurationValue { get => _pidTraceDurationValue; set => Set(ref _pidTraceDurationValue, value, _pidTraceDurationParameter); }

    #endregion
}
