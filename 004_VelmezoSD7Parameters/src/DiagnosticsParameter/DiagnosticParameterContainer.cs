/*
 * Holds the controller's diagnostic readings. The constructor builds 24 numeric parameters, adds
 * them to the inherited Parameters list and subscribes one handler to each parameter's
 * ValueUpdated event. When a parameter reports a value, the handler picks the backing field by the
 * parameter's descriptor id. It stores the value as a decimal, a ushort or an OutputCommand and
 * raises property-changed for the read-only property that exposes it. None of the base class's Set
 * methods is called, so this container never builds a packet or raises ParameterReadyToSend.
 */
using Common.Tools;
using Velmezo.SD7.Parameters.Common;
using Velmezo.SD7.Parameters.Enums;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace Velmezo.SD7.Parameters.DiagnosticsParameter;

// ReSharper disable once UnusedType.Global - Used by other project
public class DiagnosticParameterContainer : ParameterContainer, IDiagnosticParameter
{
    #region Fields and Properties
    /// <summary>
    /// Protocol parameters, one per reading; the constructor creates them in this order and adds
    /// them to Parameters in the same order, so the two lists can be checked side by side.
    /// </summary>
    private readonly NumericParameter _timeSinceBootParameter;
    private readonly NumericParameter _vtj1939AddressParameter;
    private readonly NumericParameter _systemVoltageParameter;
    /// <summary>
    /// Unlike its value field and property, DownPressureOutputActualDutyCycle, this name lacks
    /// "Output"; the handler links them through the parameter id, not the name.
    /// </summary>
    private readonly NumericParameter _downPressureVoltageOutputParameter;
    private readonly NumericParameter _downPressureActualDutyCycleParameter;
    private readonly NumericParameter _tineTargetAngleParameter;
    private readonly NumericParameter _tineSensorTimerParameter;
    private readonly NumericParameter _tineOutputActualDutyCycleParameter;
    private readonly NumericParameter _pitchTargetAngleParameter;
    private readonly NumericParameter _pitchSensorTimerParameter;
    private readonly NumericParameter _pitchOutputActualDutyCycleParameter;
    private readonly NumericParameter _steeringControlSteerStateParameter;
    private readonly NumericParameter _leftWheelTargetAngleParameter;
    private readonly NumericParameter _leftWheelSensorTimerParameter;
    private readonly NumericParameter _leftWheelOutputActualDutyCycleParameter;
    private readonly NumericParameter _rightWheelTargetAngleParameter;
    private readonly NumericParameter _rightWheelSensorTimerParameter;
    private readonly NumericParameter _rightWheelOutputActualDutyCycleParameter;
    private readonly NumericParameter _leftWingTargetAngleParameter;
    private readonly NumericParameter _leftWingSensorPositionParameter;
    private readonly NumericParameter _leftWingSensorTimerParameter;
    private readonly NumericParameter _rightWingTargetAngleParameter;
    private readonly NumericParameter _rightWingSensorPositionParameter;
    private readonly NumericParameter _rightWingSensorTimerParameter;
    /// <summary>
    /// Latest readings copied out of the parameters by the handler. Each holds its type's default
    /// (zero for the decimals and the ushort, the zero value for the enum) until the first update
    /// for its id arrives.
    /// </summary>
    private decimal _timeSinceBootValue;
    /// <summary>
    /// Apart from the steer state, this is the only non-decimal reading; it is filled from the
    /// parameter's Value through Convert.ToUInt16 rather than from GetDecimalValue.
    /// </summary>
    private ushort _vtj1939AddressValue;
    private decimal _systemVoltageValue;
    private decimal _downPressureVoltageOutputValue;
    private decimal _downPressureOutputActualDutyCycleValue;
    private decimal _tineTargetAngleValue;
    private decimal _tineSensorTimerValue;
    private decimal _tineOutputActualDutyCycleValue;
    private decimal _pitchTargetAngleValue;
    private decimal _pitchSensorTimerValue;
    private decimal _pitchOutputActualDutyCycleValue;
    /// <summary>
    /// Stored as an enum; its parameter is the only one of type TType12.
    /// </summary>
    private OutputCommand _steeringControlSteerStateValue;
    private decimal _leftWheelTargetAngleValue;
    private decimal _leftWheelSensorTimerValue;
    private decimal _leftWheelOutputActualDutyCycleValue;
    private decimal _rightWheelTargetAngleValue;
    private decimal _rightWheelSensorTimerValue;
    private decimal _rightWheelOutputActualDutyCycleValue;
    private decimal _leftWingTargetAngleValue;
    private decimal _leftWingSensorPositionValue;
    private decimal _leftWingSensorTimerValue;
    private decimal _rightWingTargetAngleValue;
    private decimal _rightWingSensorPositionValue;
    private decimal _rightWingSensorTimerValue;

    /// <summary>
    /// Getter-only properties over the backing fields. Since nothing assigns them directly,
    /// bindings learn of changes only through the property-changed notices the handler raises by
    /// name.
    /// </summary>
    public decimal TimeSinceBootValue => _timeSinceBootValue;
    public ushort Vtj1939AddressValue => _vtj1939AddressValue;
    public decimal SystemVoltageValue => _systemVoltageValue;
    public decimal DownPressureVoltageOutputValue => _downPressureVoltageOutputValue;
    public decimal DownPressureOutputActualDutyCycleValue => _downPressureOutputActualDutyCycleValue;
    public decimal TineTargetAngleValue => _tineTargetAngleValue;
    public decimal TineSensorTimerValue => _tineSensorTimerValue;
    public decimal TineOutputActualDutyCycleValue => _tineOutputActualDutyCycleValue;
    public decimal PitchTargetAngleValue => _pitchTargetAngleValue;
    public decimal PitchSensorTimerValue => _pitchSensorTimerValue;
    public decimal PitchOutputActualDutyCycleValue => _pitchOutputActualDutyCycleValue;
    public OutputCommand SteeringControlSteerStateValue => _steeringControlSteerStateValue;
    public decimal LeftWheelTargetAngleValue => _leftWheelTargetAngleValue;
    public decimal LeftWheelSensorTimerValue => _leftWheelSensorTimerValue;
    public decimal LeftWheelOutputActualDutyCycleValue => _leftWheelOutputActualDutyCycleValue;
    public decimal RightWheelTargetAngleValue => _rightWheelTargetAngleValue;
    public decimal RightWheelSensorTimerValue => _rightWheelSensorTimerValue;
    public decimal RightWheelOutputActualDutyCycleValue => _rightWheelOutputActualDutyCycleValue;
    public decimal LeftWingTargetAngleValue => _leftWingTargetAngleValue;
    public decimal LeftWingSensorPositionValue => _leftWingSensorPositionValue;
    public decimal LeftWingSensorTimerValue => _leftWingSensorTimerValue;
    public decimal RightWingTargetAngleValue => _rightWingTargetAngleValue;
    public decimal RightWingSensorPositionValue => _rightWingSensorPositionValue;
    public decimal RightWingSensorTimerValue => _rightWingSensorTimerValue;
    #endregion Fields and Properties

    /// <summary>
    /// Passes the device and connection to the base with High polling priority; the base uses the
    /// device to post property-changed notices to the main thread.
    /// </summary>
    public DiagnosticParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection)
        : base(device,
            deviceConnection,
            PollingPriority.High)
    {
        // Each NumParam call pairs a ParameterType and a ParameterId with a name string and a
        // trailing number; readings of the same kind share the same type and number, as the groups
        // below show.
        _timeSinceBootParameter =
            ParameterFactory.NumParam(ParameterType.TType5, ParameterId.time_since_boot, "TimeSinceBoot", 3);
        // The address is TType1 with 0, and the handler reads it as a whole number.
        _vtj1939AddressParameter =
            ParameterFactory.NumParam(ParameterType.TType1, ParameterId.vt_j1939_address, "VtJ1939Address", 0);
        // Voltages are TType4 with 3.
        _systemVoltageParameter =
            ParameterFactory.NumParam(ParameterType.TType4, ParameterId.system_voltage, "SystemVoltage", 3);
        _downPressureVoltageOutputParameter =
            ParameterFactory.NumParam(ParameterType.TType4, ParameterId.down_pressure_output__voltage_output,
                "DownPressureVoltageOutput", 3);
        // Duty cycles are TType9 with 1 throughout.
        _downPressureActualDutyCycleParameter =
            ParameterFactory.NumParam(ParameterType.TType9,
                ParameterId.down_pressure_output__actual_duty_cycle,
                "DownPressureOutputActualDutyCycle",
                1);
        // Target angles share TType4 with the voltages but take 1 instead of 3, so the type alone
        // does not fix that number.
        _tineTargetAngleParameter =
            ParameterFactory.NumParam(ParameterType.TType4, ParameterId.tine_sensor__target_angle, "TineTargetAngle",
                1);
        // Timers, including the boot time, are TType5 with 3.
        _tineSensorTimerParameter =
            ParameterFactory.NumParam(ParameterType.TType5, ParameterId.tine_sensor__timer, "TineSensorTimer", 3);
        _tineOutputActualDutyCycleParameter =
            ParameterFactory.NumParam(ParameterType.TType9,
                ParameterId.tine_output__actual_output_duty_cycle,
                "TineOutputActualDutyCycle",
                1);
        _pitchTargetAngleParameter =
            ParameterFactory.NumParam(ParameterType.TType4, ParameterId.pitch_sensor__target_angle, "PitchTargetAngle",
                1);
        _pitchSensorTimerParameter =
            ParameterFactory.NumParam(ParameterType.TType5, ParameterId.pitch_sensor__timer, "PitchSensorTimer", 3);
        _pitchOutputActualDutyCycleParameter =
            ParameterFactory.NumParam(ParameterType.TType9,
                ParameterId.pitch_output__actual_output_duty_cycle,
                "PitchOutputActualDutyCycle",
                1);
        // Pairs with the enum field _steeringControlSteerStateValue; the handler reads it through
        // Value, not GetDecimalValue.
        _steeringControlSteerStateParameter =
            ParameterFactory.NumParam(ParameterType.TType12, ParameterId.steering_control__steer_state,
                "SteeringControlSteerState", 0);
        _leftWheelTargetAngleParameter =
            ParameterFactory.NumParam(ParameterType.TType4, ParameterId.left_wheel_sensor__target_angle,
                "LeftWheelTargetAngle", 1);
        _leftWheelSensorTimerParameter =
            ParameterFactory.NumParam(ParameterType.TType5, ParameterId.left_wheel_sensor__timer,
                "LeftWheelSensorTimer", 3);
        _leftWheelOutputActualDutyCycleParameter =
            ParameterFactory.NumParam(ParameterType.TType9,
                ParameterId.left_wheel_output__actual_output_duty_cycle,
                "LeftWheelOutputActualDutyCycle",
                1);
        // The right wheel parameters mirror the left wheel ones in type and trailing number.
        _rightWheelTargetAngleParameter =
            ParameterFactory.NumParam(ParameterType.TType4, ParameterId.right_wheel_sensor__target_angle,
                "RightWheelTargetAngle", 1);
        _rightWheelSensorTimerParameter =
            ParameterFactory.NumParam(ParameterType.TType5, ParameterId.right_wheel_sensor__timer,
                "RightWheelSensorTimer", 3);
        _rightWheelOutputActualDutyCycleParameter =
            ParameterFactory.NumParam(ParameterType.TType9,
                ParameterId.right_wheel_output__actual_output_duty_cycle,
                "RightWheelOutputActualDutyCycle",
                1);
        _leftWingTargetAngleParameter =
            ParameterFactory.NumParam(ParameterType.TType4, ParameterId.left_wing_sensor__target_angle,
                "LeftWingTargetAngle",
                1);
        // Wing positions are the only TType8 entries; no position reading is built for the wheels.
        _leftWingSensorPositionParameter =
            ParameterFactory.NumParam(ParameterType.TType8, ParameterId.left_wing_sensor__position,
                "LeftWingSensorPosition", 1);
        _leftWingSensorTimerParameter =
            ParameterFactory.NumParam(ParameterType.TType5, ParameterId.left_wing_sensor__timer,
                "LeftWingSensorTimer", 3);
        // The right wing parameters mirror the left wing ones: TType4 for the target angle, TType8
        // for position and TType5 for the timer.
        _rightWingTargetAngleParameter =
            ParameterFactory.NumParam(ParameterType.TType4, ParameterId.right_wing_sensor__target_angle,
                "RightWingTargetAngle", 1);
        _rightWingSensorPositionParameter =
            ParameterFactory.NumParam(ParameterType.TType8, ParameterId.right_wing_sensor__position,
                "RightWingSensorPosition", 1);
        _rightWingSensorTimerParameter =
            ParameterFactory.NumParam(ParameterType.TType5, ParameterId.right_wing_sensor__timer,
                "RightWingSensorTimer", 3);

        // The ValueUpdated subscription below covers only parameters added to Parameters, so one
        // left out here would never update its field or property.
        Parameters.Add(_timeSinceBootParameter);
        Parameters.Add(_vtj1939AddressParameter);
        Parameters.Add(_systemVoltageParameter);
        Parameters.Add(_downPressureVoltageOutputParameter);
        Parameters.Add(_downPressureActualDutyCycleParameter);
        Parameters.Add(_tineTargetAngleParameter);
        Parameters.Add(_tineSensorTimerParameter);
        Parameters.Add(_tineOutputActualDutyCycleParameter);
        Parameters.Add(_pitchTargetAngleParameter);
        Parameters.Add(_pitchSensorTimerParameter);
        Parameters.Add(_pitchOutputActualDutyCycleParameter);
        Parameters.Add(_steeringControlSteerStateParameter);
        Parameters.Add(_leftWheelTargetAngleParameter);
        Parameters.Add(_leftWheelSensorTimerParameter);
        Parameters.Add(_leftWheelOutputActualDutyCycleParameter);
        Parameters.Add(_rightWheelTargetAngleParameter);
        Parameters.Add(_rightWheelSensorTimerParameter);
        Parameters.Add(_rightWheelOutputActualDutyCycleParameter);
        Parameters.Add(_leftWingTargetAngleParameter);
        Parameters.Add(_leftWingSensorPositionParameter);
        Parameters.Add(_leftWingSensorTimerParameter);
        Parameters.Add(_rightWingTargetAngleParameter);
        Parameters.Add(_rightWingSensorPositionParameter);
        Parameters.Add(_rightWingSensorTimerParameter);

        // Turns on the base's virtual RequestUpdate flag for this container at creation.
        RequestUpdate = true;

        // MasterParameterContainer.GetParameterContainer matches on this value.
        // ContainerId.Diagnostic must stay unique among the factory's containers, or First returns
        // whichever comes earlier.
        ContainerType = ContainerId.Diagnostic;

        // Runs after every Add, so all 24 parameters are subscribed; OfType keeps only
        // NumericParameter entries, which here is all of them.
        foreach (var param in Parameters.OfType<NumericParameter>())
            param.ValueUpdated += OnParameterOnValueUpdated;
    }

    #region Event Handling
    /// <summary>
    /// Called on each ValueUpdated from a subscribed parameter. The uint argument is ignored and
    /// the value is read back from the sender, so the field gets whatever the parameter holds when
    /// the handler runs.
    /// </summary>
    private void OnParameterOnValueUpdated(object? sender, uint u)
    {
        // A sender that is not a NumericParameter is ignored rather than causing a throw.
        if (sender is not NumericParameter parameter) return;
        // Routing goes by the descriptor id cast to ParameterId, so two parameters sharing an id
        // would both write the same field.
        var param = (ParameterId)parameter.Descriptor.Id;
        switch (param)
        {
            case ParameterId.time_since_boot:
                // Decimal cases store GetDecimalValue and then notify with nameof the property, so
                // a rename keeps field, property and notice in step.
                _timeSinceBootValue = parameter.GetDecimalValue();
                // The field is written on the handler's thread while the notice is posted through
                // the device to the main thread, so a listener reading the property sees the new
                // value.
                FirePropertyChangedEvent(nameof(TimeSinceBootValue));
                break;
            case ParameterId.vt_j1939_address:
                // Converts Value to ushort; for a numeric value above 65535 or below zero,
                // Convert.ToUInt16 throws OverflowException, and that exception escapes the
                // handler.
                _vtj1939AddressValue = Convert.ToUInt16(parameter.Value);
                FirePropertyChangedEvent(nameof(Vtj1939AddressValue));
                break;
            case ParameterId.system_voltage:
                _systemVoltageValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(SystemVoltageValue));
                break;
            case ParameterId.down_pressure_output__voltage_output:
                _downPressureVoltageOutputValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(DownPressureVoltageOutputValue));
                break;
            case ParameterId.down_pressure_output__actual_duty_cycle:
                _downPressureOutputActualDutyCycleValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(DownPressureOutputActualDutyCycleValue));
                break;
            case ParameterId.tine_sensor__target_angle:
                // The target angle, timer and duty cycle cases for tine, pitch and both wheels all
                // follow the same store-then-notify pattern; only the field and the nameof differ.
                _tineTargetAngleValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TineTargetAngleValue));
                break;
            case ParameterId.tine_sensor__timer:
                _tineSensorTimerValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TineSensorTimerValue));
                break;
            case ParameterId.tine_output__actual_output_duty_cycle:
                _tineOutputActualDutyCycleValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TineOutputActualDutyCycleValue));
                break;
            case ParameterId.pitch_sensor__target_angle:
                _pitchTargetAngleValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PitchTargetAngleValue));
                break;
            case ParameterId.pitch_sensor__timer:
                _pitchSensorTimerValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PitchSensorTimerValue));
                break;
            case ParameterId.pitch_output__actual_output_duty_cycle:
                _pitchOutputActualDutyCycleValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PitchOutputActualDutyCycleValue));
                break;
            case ParameterId.steering_control__steer_state:
                // Converted to ushort and then cast. The cast does not check that the number names
                // an OutputCommand member, so an unknown code is stored as a bare number.
                _steeringControlSteerStateValue = (OutputCommand)Convert.ToUInt16(parameter.Value);
                FirePropertyChangedEvent(nameof(SteeringControlSteerStateValue));
                break;
            case ParameterId.left_wheel_sensor__target_angle:
                _leftWheelTargetAngleValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWheelTargetAngleValue));
                break;
            case ParameterId.left_wheel_sensor__timer:
                _leftWheelSensorTimerValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWheelSensorTimerValue));
                break;
            case ParameterId.left_wheel_output__actual_output_duty_cycle:
                _leftWheelOutputActualDutyCycleValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWheelOutputActualDutyCycleValue));
                break;
            case ParameterId.right_wheel_sensor__target_angle:
                _rightWheelTargetAngleValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWheelTargetAngleValue));
                break;
            case ParameterId.right_wheel_sensor__timer:
                _rightWheelSensorTimerValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWheelSensorTimerValue));
                break;
            case ParameterId.right_wheel_output__actual_output_duty_cycle:
                _rightWheelOutputActualDutyCycleValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWheelOutputActualDutyCycleValue));
                break;
            case ParameterId.left_wing_sensor__target_angle:
                _leftWingTargetAngleValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWingTargetAngleValue));
                break;
            case ParameterId.left_wing_sensor__position:
                // Positions take the same decimal path as the angles and timers, despite their own
                // TType8 parameter type.
                _leftWingSensorPositionValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWingSensorPositionValue));
                break;
            case ParameterId.left_wing_sensor__timer:
                _leftWingSensorTimerValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(LeftWingSensorTimerValue));
                break;
            // The left and right wing cases mirror each other; copying a case for a new side means
            // changing both the field and the nameof, or the wrong property is notified.
            case ParameterId.right_wing_sensor__target_angle:
                _rightWingTargetAngleValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWingTargetAngleValue));
                break;
            case ParameterId.right_wing_sensor__position:
                _rightWingSensorPositionValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWingSensorPositionValue));
                break;
            case ParameterId.right_wing_sensor__timer:
                _rightWingSensorTimerValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(RightWingSensorTimerValue));
                break;
            // A subscribed parameter whose id has no case here throws ArgumentOutOfRangeException
            // out of the event raise. A new parameter therefore needs its own case, field and
            // property as well as its Add.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
    #endregion Event Handling
}
