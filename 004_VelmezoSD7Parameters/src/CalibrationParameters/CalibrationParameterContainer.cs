/*
 * Keeps the calibration settings for the pitch, tine, left and right wheel, and left and right
 * wing sensors as device parameters, and exposes them as properties that raise change
 * notifications. The constructor creates one NumericParameter per setting, adds each to the base
 * Parameters collection and subscribes one shared handler to every ValueUpdated event. When a
 * parameter reports a value, the handler finds the matching backing field by descriptor id, stores
 * a bool or decimal there and raises a property-changed notification. Writable properties work the
 * other way: they pass the new value and its parameter to the base Set helper. The pitch and tine
 * minimum and maximum setters first check the ordering and report a rejected value through
 * CalibrationValidationError.
 */
using System;
using System.Linq;
using Common.Tools;
using Velmezo.SD7.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace Velmezo.SD7.Parameters.CalibrationParameters
{
    /// <summary>
    /// Polls at low priority. Each setting has three linked members: a parameter field, a backing
    /// field and a property. The handler fills the backing field, and the property either exposes
    /// it read-only or writes it through Set with the matching parameter.
    /// </summary>
    public class CalibrationParameterContainer : ParameterContainer, ICalibrationParameter
    {
        #region Parameters

        /// <summary>
        /// Parameter fields are kept past construction so that each setter can pass its own
        /// parameter to Set. The pitch group has six entries, and its transport angle has no
        /// counterpart in the tine group.
        /// </summary>
        private readonly NumericParameter _pitchReverseSensorParameter;
        private readonly NumericParameter _pitchSensorVoltageParameter;
        private readonly NumericParameter _pitchSensorAbsoluteAngleParameter;
        private readonly NumericParameter _pitchMinAngleParameter;
        private readonly NumericParameter _pitchMaxAngleParameter;
        private readonly NumericParameter _pitchTransportAngleParameter;
            
        /// <summary>
        /// Tine uses the same reverse, voltage, absolute, minimum and maximum set as the wing
        /// groups, but it has no transport angle.
        /// </summary>
        private readonly NumericParameter _tineReverseSensorParameter;
        private readonly NumericParameter _tineSensorVoltageParameter;
        private readonly NumericParameter _tineSensorAbsoluteAngleParameter;
        private readonly NumericParameter _tineMinAngleParameter;
        private readonly NumericParameter _tineMaxAngleParameter;

        /// <summary>
        /// Both wheel groups use field, pivot, transport and maximum angles in place of a
        /// minimum/maximum pair. Each wheel group has seven parameters.
        /// </summary>
        private readonly NumericParameter _leftWheelReverseSensorParameter;
        private readonly NumericParameter _leftWheelSensorVoltageParameter;
        private readonly NumericParameter _leftWheelSensorAbsoluteAngleParameter;
        private readonly NumericParameter _leftWheelFieldAngleParameter;
        private readonly NumericParameter _leftWheelPivotAngleParameter;
        private readonly NumericParameter _leftWheelTransportAngleParameter;
        private readonly NumericParameter _leftWheelMaxAngleParameter;

        /// <summary>
        /// These mirror the left-wheel fields one for one, and their ids differ only by the
        /// right_wheel_sensor prefix.
        /// </summary>
        private readonly NumericParameter _rightWheelReverseSensorParameter;
        private readonly NumericParameter _rightWheelSensorVoltageParameter;
        private readonly NumericParameter _rightWheelSensorAbsoluteAngleParameter;
        private readonly NumericParameter _rightWheelFieldAngleParameter;
        private readonly NumericParameter _rightWheelPivotAngleParameter;
        private readonly NumericParameter _rightWheelTransportAngleParameter;
        private readonly NumericParameter _rightWheelMaxAngleParameter;

        /// <summary>
        /// Both wing groups have the same five-parameter layout as tine. Their minimum and maximum
        /// angles are not ordering-checked by their setters.
        /// </summary>
        private readonly NumericParameter _leftWingReverseSensorParameter;
        private readonly NumericParameter _leftWingSensorVoltageParameter;
        private readonly NumericParameter _leftWingSensorAbsoluteAngleParameter;
        private readonly NumericParameter _leftWingMinAngleParameter;
        private readonly NumericParameter _leftWingMaxAngleParameter;

        private readonly NumericParameter _rightWingReverseSensorParameter;
        private readonly NumericParameter _rightWingSensorVoltageParameter;
        private readonly NumericParameter _rightWingSensorAbsoluteAngleParameter;
        private readonly NumericParameter _rightWingMinAngleParameter;
        private readonly NumericParameter _rightWingMaxAngleParameter;
        #endregion

        /// <summary>
        /// Setup order matters. The parameters are created first, then added to Parameters, then
        /// the flags are set, and only then are the handlers subscribed. The foreach walks
        /// Parameters, so a parameter that is not added never gets the handler.
        /// </summary>
        public CalibrationParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection) :
            base(device, deviceConnection, PollingPriority.Low)
        {
            // Each NumParam call pairs a ParameterType, the ParameterId that the value handler
            // switches on, a display name and a number. All reverse entries pass 0, all voltage
            // entries pass 3 and all angle entries pass 1, and a new entry should follow the same
            // pattern as its group.
            _pitchReverseSensorParameter = ParameterFactory.NumParam(ParameterType.Pch, ParameterId.pitch_sensor__reverse, "PitchSensorReverse", 0, null);
            // Voltage parameters are created like the others, but their properties have no setter,
            // so they only ever change through the value handler.
            _pitchSensorVoltageParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.pitch_sensor__sensor_voltage, "PitchSensorVoltage", 3, null);
            _pitchSensorAbsoluteAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.pitch_sensor__absolute_angle, "PitchSensorAbsoluteAngle", 1, null);
            _pitchMinAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.pitch_sensor__min_angle, "PitchMinAngle", 1, null);
            _pitchMaxAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.pitch_sensor__max_angle, "PitchMaxAngle", 1, null);
            _pitchTransportAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.pitch_sensor__transport_angle, "PitchTransportAngle", 1, null);

            // The tine parameters repeat the pitch pattern minus the transport angle. The
            // ParameterType is Pch for reverse and SquareRoot for the rest.
            _tineReverseSensorParameter = ParameterFactory.NumParam(ParameterType.Pch, ParameterId.tine_sensor__reverse, "TineSensorReverse", 0, null);
            _tineSensorVoltageParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.tine_sensor__sensor_voltage, "TineSensorVoltage", 3, null);
            _tineSensorAbsoluteAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.tine_sensor__absolute_angle, "TineSensorAbsoluteAngle", 1, null);
            _tineMinAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.tine_sensor__min_angle, "TineMinAngle", 1, null);
            _tineMaxAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.tine_sensor__max_angle, "TineMaxAngle", 1, null);

            // Left-wheel parameters. The field, pivot and transport angles exist only in the wheel
            // groups, so the handler has cases for them that no other group uses.
            _leftWheelReverseSensorParameter = ParameterFactory.NumParam(ParameterType.Pch, ParameterId.left_wheel_sensor__reverse, "LeftWheelSensorReverse", 0, null);
            _leftWheelSensorVoltageParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.left_wheel_sensor__sensor_voltage, "LeftWheelSensorVoltage", 3, null);
            _leftWheelSensorAbsoluteAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.left_wheel_sensor__absolute_angle, "LeftWheelSensorAbsoluteAngle", 1, null);
            _leftWheelFieldAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.left_wheel_sensor__field_angle, "LeftWheelFieldAngle", 1, null);
            _leftWheelPivotAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.left_wheel_sensor__pivot_angle, "LeftWheelPivotAngle", 1, null);
            _leftWheelTransportAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.left_wheel_sensor__transport_angle, "LeftWheelTransportAngle", 1, null);
            _leftWheelMaxAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.left_wheel_sensor__max_angle, "LeftWheelMaxAngle", 1, null);

            // These are the same seven as the left wheel, with right_wheel_sensor ids. Every id
            // here needs a matching case in the handler's switch.
            _rightWheelReverseSensorParameter = ParameterFactory.NumParam(ParameterType.Pch, ParameterId.right_wheel_sensor__reverse, "RightWheelSensorReverse", 0, null);
            _rightWheelSensorVoltageParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.right_wheel_sensor__sensor_voltage, "RightWheelSensorVoltage", 3, null);
            _rightWheelSensorAbsoluteAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.right_wheel_sensor__absolute_angle, "RightWheelSensorAbsoluteAngle", 1, null);
            _rightWheelFieldAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.right_wheel_sensor__field_angle, "RightWheelFieldAngle", 1, null);
            _rightWheelPivotAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.right_wheel_sensor__pivot_angle, "RightWheelPivotAngle", 1, null);
            _rightWheelTransportAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.right_wheel_sensor__transport_angle, "RightWheelTransportAngle", 1, null);
            _rightWheelMaxAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.right_wheel_sensor__max_angle, "RightWheelMaxAngle", 1, null);

            // These left-wing parameters have the same shape as the tine group: reverse, voltage,
            // absolute, minimum and maximum.
            _leftWingReverseSensorParameter = ParameterFactory.NumParam(ParameterType.Pch, ParameterId.left_wing_sensor__reverse, "LeftWingSensorReverse", 0, null);
            _leftWingSensorVoltageParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.left_wing_sensor__sensor_voltage, "LeftWingSensorVoltage", 3, null);
            _leftWingSensorAbsoluteAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.left_wing_sensor__absolute_angle, "LeftWingSensorAbsoluteAngle", 1, null);
            _leftWingMinAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.left_wing_sensor__min_angle, "LeftWingMinAngle", 1, null);
            _leftWingMaxAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.left_wing_sensor__max_angle, "LeftWingMaxAngle", 1, null);

            // This is the last group created, and it mirrors the left wing.
            _rightWingReverseSensorParameter = ParameterFactory.NumParam(ParameterType.Pch, ParameterId.right_wing_sensor__reverse, "RightWingSensorReverse", 0, null);
            _rightWingSensorVoltageParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.right_wing_sensor__sensor_voltage, "RightWingSensorVoltage", 3, null);
            _rightWingSensorAbsoluteAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.right_wing_sensor__absolute_angle, "RightWingSensorAbsoluteAngle", 1, null);
            _rightWingMinAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.right_wing_sensor__min_angle, "RightWingMinAngle", 1, null);
            _rightWingMaxAngleParameter = ParameterFactory.NumParam(ParameterType.SquareRoot, ParameterId.right_wing_sensor__max_angle, "RightWingMaxAngle", 1, null);

            // This adds all 35 parameters to the base collection in group order. Any parameter
            // added here must also have a case in the handler's switch, because the foreach below
            // subscribes it and the default case throws for an unknown id.
            Parameters.Add(_pitchReverseSensorParameter);
            Parameters.Add(_pitchSensorVoltageParameter);
            Parameters.Add(_pitchSensorAbsoluteAngleParameter);
            Parameters.Add(_pitchMinAngleParameter);
            Parameters.Add(_pitchMaxAngleParameter);
            Parameters.Add(_pitchTransportAngleParameter);

            Parameters.Add(_tineReverseSensorParameter);
            Parameters.Add(_tineSensorVoltageParameter);
            Parameters.Add(_tineSensorAbsoluteAngleParameter);
            Parameters.Add(_tineMinAngleParameter);
            Parameters.Add(_tineMaxAngleParameter);

            Parameters.Add(_leftWheelReverseSensorParameter);
            Parameters.Add(_leftWheelSensorVoltageParameter);
            Parameters.Add(_leftWheelSensorAbsoluteAngleParameter);
            Parameters.Add(_leftWheelFieldAngleParameter);
            Parameters.Add(_leftWheelPivotAngleParameter);
            Parameters.Add(_leftWheelTransportAngleParameter);
            Parameters.Add(_leftWheelMaxAngleParameter);

            Parameters.Add(_rightWheelReverseSensorParameter);
            Parameters.Add(_rightWheelSensorVoltageParameter);
            Parameters.Add(_rightWheelSensorAbsoluteAngleParameter);
            Parameters.Add(_rightWheelFieldAngleParameter);
            Parameters.Add(_rightWheelPivotAngleParameter);
            Parameters.Add(_rightWheelTransportAngleParameter);
            Parameters.Add(_rightWheelMaxAngleParameter);

            Parameters.Add(_leftWingReverseSensorParameter);
            Parameters.Add(_leftWingSensorVoltageParameter);
            Parameters.Add(_leftWingSensorAbsoluteAngleParameter);
            Parameters.Add(_leftWingMinAngleParameter);
            Parameters.Add(_leftWingMaxAngleParameter);

            Parameters.Add(_rightWingReverseSensorParameter);
            Parameters.Add(_rightWingSensorVoltageParameter);
            Parameters.Add(_rightWingSensorAbsoluteAngleParameter);
            Parameters.Add(_rightWingMinAngleParameter);
            Parameters.Add(_rightWingMaxAngleParameter);

            // Both are base-class settings, applied after the collection is filled. This container
            // is tagged with the Calibration container id.
            RequestUpdate = false;
            ContainerType = ContainerId.Calibration;

            // Cast<NumericParameter> throws InvalidCastException when it reaches any element that
            // is not a NumericParameter. Every entry in Parameters must therefore be one at this
            // point, including any the base constructor may have added.
            foreach (NumericParameter parameter in Parameters.Cast<NumericParameter>())
            {
                // One handler serves all 35 parameters. It tells them apart by the sender's
                // descriptor id rather than by which event fired.
                parameter.ValueUpdated += OnParameterOnValueUpdated;
            }
        }

        /// <summary>
        /// This copies a reported parameter value into its backing field and notifies listeners. It
        /// writes the field directly instead of going through the property, so neither the min/max
        /// ordering check nor Set is involved. A device value with a minimum above the maximum is
        /// stored as reported. A notification is raised on every update, even if the stored value
        /// did not change.
        /// </summary>
        private void OnParameterOnValueUpdated(object sender, uint u)
        {
            // A sender that is not a NumericParameter is ignored without any notification. This
            // includes a null sender, because the pattern match fails on null.
            if (!(sender is NumericParameter parameter))
            {
                return;
            }

            // The descriptor id is cast to ParameterId so each parameter maps to exactly one
            // backing field and property name. The case list must cover every id created in the
            // constructor.
            switch ((ParameterId)parameter.Descriptor.Id)
            {
                case ParameterId.pitch_sensor__reverse:
                    // Reverse flags are stored as bool through Convert.ToBoolean. If Value is
                    // numeric, 0 becomes false and any other value, such as 1, becomes true.
                    _pitchReverseSensorValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(PitchReverseSensorValue));
                    break;
                // Every non-reverse setting, voltage included, is read through GetDecimalValue and
                // stored as a decimal.
                case ParameterId.pitch_sensor__sensor_voltage:
                    _pitchSensorVoltageValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(PitchSensorVoltageValue));
                    break;
                case ParameterId.pitch_sensor__absolute_angle:
                    _pitchSensorAbsoluteAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(PitchSensorAbsoluteAngleValue));
                    break;
                case ParameterId.pitch_sensor__min_angle:
                    _pitchMinAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(PitchMinAngleValue));
                    break;
                case ParameterId.pitch_sensor__max_angle:
                    _pitchMaxAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(PitchMaxAngleValue));
                    break;
                case ParameterId.pitch_sensor__transport_angle:
                    _pitchTransportAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(PitchTransportAngleValue));
                    break;

                // The tine cases follow the same pattern as pitch: a bool for reverse and decimals
                // for the rest.
                case ParameterId.tine_sensor__reverse:
                    _tineReverseSensorValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(TineReverseSensorValue));
                    break;
                case ParameterId.tine_sensor__sensor_voltage:
                    _tineSensorVoltageValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(TineSensorVoltageValue));
                    break;
                case ParameterId.tine_sensor__absolute_angle:
                    _tineSensorAbsoluteAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(TineSensorAbsoluteAngleValue));
                    break;
                case ParameterId.tine_sensor__min_angle:
                    _tineMinAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(TineMinAngleValue));
                    break;
                case ParameterId.tine_sensor__max_angle:
                    _tineMaxAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(TineMaxAngleValue));
                    break;

                // The left-wheel cases are the only ones, apart from right wheel, that handle
                // field and pivot angles.
                case ParameterId.left_wheel_sensor__reverse:
                    _leftWheelReverseSensorValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(LeftWheelReverseSensorValue));
                    break;
                case ParameterId.left_wheel_sensor__sensor_voltage:
                    _leftWheelSensorVoltageValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(LeftWheelSensorVoltageValue));
                    break;
                case ParameterId.left_wheel_sensor__absolute_angle:
                    _leftWheelSensorAbsoluteAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(LeftWheelSensorAbsoluteAngleValue));
                    break;
                case ParameterId.left_wheel_sensor__field_angle:
                    _leftWheelFieldAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(LeftWheelFieldAngleValue));
                    break;
                case ParameterId.left_wheel_sensor__pivot_angle:
                    _leftWheelPivotAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(LeftWheelPivotAngleValue));
                    break;
                case ParameterId.left_wheel_sensor__transport_angle:
                    _leftWheelTransportAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(LeftWheelTransportAngleValue));
                    break;
                case ParameterId.left_wheel_sensor__max_angle:
                    _leftWheelMaxAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(LeftWheelMaxAngleValue));
                    break;

                // These right-wheel cases mirror the left wheel, one case per constructor entry.
                case ParameterId.right_wheel_sensor__reverse:
                    _rightWheelReverseSensorValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(RightWheelReverseSensorValue));
                    break;
                case ParameterId.right_wheel_sensor__sensor_voltage:
                    _rightWheelSensorVoltageValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(RightWheelSensorVoltageValue));
                    break;
                case ParameterId.right_wheel_sensor__absolute_angle:
                    _rightWheelSensorAbsoluteAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(RightWheelSensorAbsoluteAngleValue));
                    break;
                case ParameterId.right_wheel_sensor__field_angle:
                    _rightWheelFieldAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(RightWheelFieldAngleValue));
                    break;
                case ParameterId.right_wheel_sensor__pivot_angle:
                    _rightWheelPivotAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(RightWheelPivotAngleValue));
                    break;
                case ParameterId.right_wheel_sensor__transport_angle:
                    _rightWheelTransportAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(RightWheelTransportAngleValue));
                    break;
                case ParameterId.right_wheel_sensor__max_angle:
                    _rightWheelMaxAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(RightWheelMaxAngleValue));
                    break;

                // These left-wing cases store minimum and maximum angles just as the tine cases
                // do.
                case ParameterId.left_wing_sensor__reverse:
                    _leftWingReverseSensorValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(LeftWingReverseSensorValue));
                    break;
                case ParameterId.left_wing_sensor__sensor_voltage:
                    _leftWingSensorVoltageValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(LeftWingSensorVoltageValue));
                    break;
                case ParameterId.left_wing_sensor__absolute_angle:
                    _leftWingSensorAbsoluteAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(LeftWingSensorAbsoluteAngleValue));
                    break;
                case ParameterId.left_wing_sensor__min_angle:
                    _leftWingMinAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(LeftWingMinAngleValue));
                    break;
                case ParameterId.left_wing_sensor__max_angle:
                    _leftWingMaxAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(LeftWingMaxAngleValue));
                    break;

                // These right-wing cases are the last of the 35 handled ids.
                case ParameterId.right_wing_sensor__reverse:
                    _rightWingReverseSensorValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(RightWingReverseSensorValue));
                    break;
                case ParameterId.right_wing_sensor__sensor_voltage:
                    _rightWingSensorVoltageValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(RightWingSensorVoltageValue));
                    break;
                case ParameterId.right_wing_sensor__absolute_angle:
                    _rightWingSensorAbsoluteAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(RightWingSensorAbsoluteAngleValue));
                    break;
                case ParameterId.right_wing_sensor__min_angle:
                    _rightWingMinAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(RightWingMinAngleValue));
                    break;
                case ParameterId.right_wing_sensor__max_angle:
                    _rightWingMaxAngleValue = parameter.GetDecimalValue();
                    FirePropertyChangedEvent(nameof(RightWingMaxAngleValue));
                    break;

                // Any id without a case throws ArgumentOutOfRangeException from inside the
                // ValueUpdated handler. A newly added parameter must get its own case here.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// This event is raised only by the pitch and tine minimum and maximum setters, with a text
        /// explaining why the value was refused. If nothing subscribes, the null-conditional invoke
        /// skips it and the refusal shows only as a property-changed notification.
        /// </summary>
        public event EventHandler<string> CalibrationValidationError;

        #region Backing Fields

        #region Pitch

        /// <summary>
        /// Backing fields hold the last known value of each setting. They are written by the value
        /// handler and by Set, and they start at false or 0 until the first update arrives.
        /// </summary>
        private bool _pitchReverseSensorValue;
        private decimal _pitchSensorVoltageValue;
        private decimal _pitchSensorAbsoluteAngleValue;
        private decimal _pitchMinAngleValue;
        private decimal _pitchMaxAngleValue;
        private decimal _pitchTransportAngleValue;
        #endregion

        #region Tine

        /// <summary>
        /// These are tine values, with the same types and lifecycle as the pitch fields above.
        /// </summary>
        private bool _tineReverseSensorValue;
        private decimal _tineSensorVoltageValue;
        private decimal _tineSensorAbsoluteAngleValue;
        private decimal _tineMinAngleValue;
        private decimal _tineMaxAngleValue;
        #endregion

        #region LeftWheel

        /// <summary>
        /// These are left-wheel values, seven of them, one per left-wheel parameter.
        /// </summary>
        private bool _leftWheelReverseSensorValue;
        private decimal _leftWheelSensorVoltageValue;
        private decimal _leftWheelSensorAbsoluteAngleValue;
        private decimal _leftWheelFieldAngleValue;
        private decimal _leftWheelPivotAngleValue;
        private decimal _leftWheelTransportAngleValue;
        private decimal _leftWheelMaxAngleValue;
        #endregion

        #region RightWheel

        /// <summary>
        /// These are right-wheel values, mirroring the left wheel.
        /// </summary>
        private bool _rightWheelReverseSensorValue;
        private decimal _rightWheelSensorVoltageValue;
        private decimal _rightWheelSensorAbsoluteAngleValue;
        private decimal _rightWheelFieldAngleValue;
        private decimal _rightWheelPivotAngleValue;
        private decimal _rightWheelTransportAngleValue;
        private decimal _rightWheelMaxAngleValue;
        #endregion

        #region LeftWing

        /// <summary>
        /// These are left-wing values. Their minimum and maximum may hold any pair, because neither
        /// the setters nor the handler compare them.
        /// </summary>
        private bool _leftWingReverseSensorValue;
        private decimal _leftWingSensorVoltageValue;
        private decimal _leftWingSensorAbsoluteAngleValue;
        private decimal _leftWingMinAngleValue;
        private decimal _leftWingMaxAngleValue;
        #endregion

        #region RightWing

        /// <summary>
        /// These are right-wing values, mirroring the left wing.
        /// </summary>
        private bool _rightWingReverseSensorValue;
        private decimal _rightWingSensorVoltageValue;
        private decimal _rightWingSensorAbsoluteAngleValue;
        private decimal _rightWingMinAngleValue;
        private decimal _rightWingMaxAngleValue;
        #endregion

        #endregion Backing Fields

        #region Public Properties

        #region Pitch

        /// <summary>
        /// A writable flag. The setter passes the field by reference, the value, the matching
        /// parameter and the property name to the base Set.
        /// </summary>
        public bool PitchReverseSensorValue
        {
            get => _pitchReverseSensorValue;
            set => Set(ref _pitchReverseSensorValue, value, _pitchReverseSensorParameter, nameof(PitchReverseSensorValue));
        }

        /// <summary>
        /// This is read-only, and it changes only when the device reports a value through the
        /// handler.
        /// </summary>
        public decimal PitchSensorVoltageValue => _pitchSensorVoltageValue;

        /// <summary>
        /// This is also read-only and is filled only by the handler.
        /// </summary>
        public decimal PitchSensorAbsoluteAngleValue => _pitchSensorAbsoluteAngleValue;

        /// <summary>
        /// This minimum is guarded against exceeding the current maximum, and equal values are
        /// allowed.
        /// </summary>
        public decimal PitchMinAngleValue
        {
            get => _pitchMinAngleValue;
            set
            {
                // The check is skipped when the value is unchanged. For example, with a maximum of
                // 30 and a minimum of 10, setting 40 is refused, while setting 30 passes. While
                // both are still 0 before any device update, any positive minimum is refused, so
                // the maximum must be raised first.
                if (_pitchMinAngleValue != value && value > _pitchMaxAngleValue)
                {
                    // The message tells subscribers why the value was refused. The backing field
                    // keeps its old value.
                    CalibrationValidationError?.Invoke(this, "Could not set Minimum angle to a value greater than Maximum angle");
                    // This notifies even though nothing changed, so listeners reading
                    // PitchMinAngleValue get the kept value back instead of the refused one.
                    FirePropertyChangedEvent(nameof(PitchMinAngleValue));
                    return;
                }

                // Only a value that passed the ordering check reaches Set.
                Set(ref _pitchMinAngleValue, value, _pitchMinAngleParameter, nameof(PitchMinAngleValue));
            }
        }

        /// <summary>
        /// This maximum is guarded against dropping below the current minimum, and equal values are
        /// allowed.
        /// </summary>
        public decimal PitchMaxAngleValue
        {
            get => _pitchMaxAngleValue;
            set
            {
                // For example, with a minimum of 10, setting the maximum to 5 is refused and
                // setting it to 10 passes. An unchanged value skips the check.
                if (_pitchMaxAngleValue != value && value < _pitchMinAngleValue)
                {
                    CalibrationValidationError?.Invoke(this, "Could not set Maximum angle to a value less than Minimum angle");
                    FirePropertyChangedEvent(nameof(PitchMaxAngleValue));
                    return;
                }

                // Only a value at or above the current minimum, or an unchanged value, reaches
                // Set.
                Set(ref _pitchMaxAngleValue, value, _pitchMaxAngleParameter, nameof(PitchMaxAngleValue));
            }
        }

        /// <summary>
        /// The transport angle has no ordering check against the minimum or maximum.
        /// </summary>
        public decimal PitchTransportAngleValue
        {
            get => _pitchTransportAngleValue;
            set => Set(ref _pitchTransportAngleValue, value, _pitchTransportAngleParameter, nameof(PitchTransportAngleValue));
        }

        #endregion

        #region Tine

        /// <summary>
        /// A writable tine flag, set through the base Set with its parameter.
        /// </summary>
        public bool TineReverseSensorValue
        {
            get => _tineReverseSensorValue;
            set => Set(ref _tineReverseSensorValue, value, _tineReverseSensorParameter, nameof(TineReverseSensorValue));
        }

        /// <summary>
        /// This is read-only and is updated only from device reports.
        /// </summary>
        public decimal TineSensorVoltageValue => _tineSensorVoltageValue;

        /// <summary>
        /// This is read-only and is updated only from device reports.
        /// </summary>
        public decimal TineSensorAbsoluteAngleValue => _tineSensorAbsoluteAngleValue;

        /// <summary>
        /// This uses the same guard as PitchMinAngleValue, comparing against the tine maximum.
        /// </summary>
        public decimal TineMinAngleValue
        {
            get => _tineMinAngleValue;
            set
            {
                // For example, with a tine maximum of 20, a new minimum of 25 is refused and 20 is
                // accepted.
                if (_tineMinAngleValue != value && value > _tineMaxAngleValue)
                {
                    CalibrationValidationError?.Invoke(this, "Could not set Minimum angle to a value greater than Maximum angle");
                    FirePropertyChangedEvent(nameof(TineMinAngleValue));
                    return;
                }

                Set(ref _tineMinAngleValue, value, _tineMinAngleParameter, nameof(TineMinAngleValue));
            }
        }

        /// <summary>
        /// This uses the same guard as PitchMaxAngleValue, comparing against the tine minimum.
        /// </summary>
        public decimal TineMaxAngleValue
        {
            get => _tineMaxAngleValue;
            set
            {
                // For example, with a tine minimum of 5, a new maximum of 4 is refused and 5 is
                // accepted.
                if (_tineMaxAngleValue != value && value < _tineMinAngleValue)
                {
                    CalibrationValidationError?.Invoke(this, "Could not set Maximum angle to a value less than Minimum angle");
                    FirePropertyChangedEvent(nameof(TineMaxAngleValue));
                    return;
                }

                Set(ref _tineMaxAngleValue, value, _tineMaxAngleParameter, nameof(TineMaxAngleValue));
            }
        }
        #endregion

        #region LeftWheel

        /// <summary>
        /// A writable left-wheel flag, set through the base Set.
        /// </summary>
        public bool LeftWheelReverseSensorValue
        {
            get => _leftWheelReverseSensorValue;
            set => Set(ref _leftWheelReverseSensorValue, value, _leftWheelReverseSensorParameter, nameof(LeftWheelReverseSensorValue));
        }

        /// <summary>
        /// This is read-only and is updated only from device reports.
        /// </summary>
        public decimal LeftWheelSensorVoltageValue => _leftWheelSensorVoltageValue;

        public decimal LeftWheelSensorAbsoluteAngleValue => _leftWheelSensorAbsoluteAngleValue;

        /// <summary>
        /// The field, pivot and transport angles are written straight through Set, with no check
        /// between them.
        /// </summary>
        public decimal LeftWheelFieldAngleValue
        {
            get => _leftWheelFieldAngleValue;
            set => Set(ref _leftWheelFieldAngleValue, value, _leftWheelFieldAngleParameter, nameof(LeftWheelFieldAngleValue));
        }

        public decimal LeftWheelPivotAngleValue
        {
            get => _leftWheelPivotAngleValue;
            set => Set(ref _leftWheelPivotAngleValue, value, _leftWheelPivotAngleParameter, nameof(LeftWheelPivotAngleValue));
        }

        public decimal LeftWheelTransportAngleValue
        {
            get => _leftWheelTransportAngleValue;
            set => Set(ref _leftWheelTransportAngleValue, value, _leftWheelTransportAngleParameter, nameof(LeftWheelTransportAngleValue));
        }

        /// <summary>
        /// The left-wheel maximum has no paired minimum, so there is nothing to compare it against.
        /// </summary>
        public decimal LeftWheelMaxAngleValue
        {
            get => _leftWheelMaxAngleValue;
            set => Set(ref _leftWheelMaxAngleValue, value, _leftWheelMaxAngleParameter, nameof(LeftWheelMaxAngleValue));
        }
        #endregion

        #region RightWheel

        /// <summary>
        /// A writable right-wheel flag, set through the base Set.
        /// </summary>
        public bool RightWheelReverseSensorValue
        {
            get => _rightWheelReverseSensorValue;
            set => Set(ref _rightWheelReverseSensorValue, value, _rightWheelReverseSensorParameter, nameof(RightWheelReverseSensorValue));
        }

        /// <summary>
        /// This is read-only and is updated only from device reports.
        /// </summary>
        public decimal RightWheelSensorVoltageValue => _rightWheelSensorVoltageValue;

        public decimal RightWheelSensorAbsoluteAngleValue => _rightWheelSensorAbsoluteAngleValue;

        /// <summary>
        /// These mirror the left-wheel angles, each unchecked and passed to Set with its own
        /// parameter.
        /// </summary>
        public decimal RightWheelFieldAngleValue
        {
            get => _rightWheelFieldAngleValue;
            set => Set(ref _rightWheelFieldAngleValue, value, _rightWheelFieldAngleParameter, nameof(RightWheelFieldAngleValue));
        }

        public decimal RightWheelPivotAngleValue
        {
            get => _rightWheelPivotAngleValue;
            set => Set(ref _rightWheelPivotAngleValue, value, _rightWheelPivotAngleParameter, nameof(RightWheelPivotAngleValue));
        }

        public decimal RightWheelTransportAngleValue
        {
            get => _rightWheelTransportAngleValue;
            set => Set(ref _rightWheelTransportAngleValue, value, _rightWheelTransportAngleParameter, nameof(RightWheelTransportAngleValue));
        }

        /// <summary>
        /// The right-wheel maximum, like the left one, goes to Set unchecked.
        /// </summary>
        public decimal RightWheelMaxAngleValue
        {
            get => _rightWheelMaxAngleValue;
            set => Set(ref _rightWheelMaxAngleValue, value, _rightWheelMaxAngleParameter, nameof(RightWheelMaxAngleValue));
        }
        #endregion

        #region LeftWing

        /// <summary>
        /// A writable left-wing flag, set through the base Set.
        /// </summary>
        public bool LeftWingReverseSensorValue
        {
            get => _leftWingReverseSensorValue;
            set => Set(ref _leftWingReverseSensorValue, value, _leftWingReverseSensorParameter, nameof(LeftWingReverseSensorValue));
        }

        /// <summary>
        /// This is read-only and is updated only from device reports.
        /// </summary>
        public decimal LeftWingSensorVoltageValue => _leftWingSensorVoltageValue;

        public decimal LeftWingSensorAbsoluteAngleValue => _leftWingSensorAbsoluteAngleValue;

        /// <summary>
        /// Unlike pitch and tine, this minimum is passed to Set without comparing it to
        /// LeftWingMaxAngleValue, and it raises no CalibrationValidationError.
        /// </summary>
        public decimal LeftWingMinAngleValue
        {
            get => _leftWingMinAngleValue;
            set => Set(ref _leftWingMinAngleValue, value, _leftWingMinAngleParameter, nameof(LeftWingMinAngleValue));
        }

        /// <summary>
        /// This maximum is passed to Set without comparing it to LeftWingMinAngleValue.
        /// </summary>
        public decimal LeftWingMaxAngleValue
        {
            get => _leftWingMaxAngleValue;
            set => Set(ref _leftWingMaxAngleValue, value, _leftWingMaxAngleParameter, nameof(LeftWingMaxAngleValue));
        }
        #endregion

        #region RightWing

        /// <summary>
        /// A writable right-wing flag, set through the base Set.
        /// </summary>
        public bool RightWingReverseSensorValue
        {
            get => _rightWingReverseSensorValue;
            set => Set(ref _rightWingReverseSensorValue, value, _rightWingReverseSensorParameter, nameof(RightWingReverseSensorValue));
        }

        /// <summary>
        /// This is read-only and is updated only from device reports.
        /// </summary>
        public decimal RightWingSensorVoltageValue => _rightWingSensorVoltageValue;

        public decimal RightWingSensorAbsoluteAngleValue => _rightWingSensorAbsoluteAngleValue;

        /// <summary>
        /// Like the left wing, this minimum has no ordering check before Set.
        /// </summary>
        public decimal RightWingMinAngleValue
        {
            get => _rightWingMinAngleValue;
            set => Set(ref _rightWingMinAngleValue, value, _rightWingMinAngleParameter, nameof(RightWingMinAngleValue));
        }

        /// <summary>
        /// Like the left wing, this maximum has no ordering check before Set.
        /// </summary>
        public decimal RightWingMaxAngleValue
        {
            get => _rightWingMaxAngleValue;
            set => Set(ref _rightWingMaxAngleValue, value, _rightWingMaxAngleParameter, nameof(RightWingMaxAngleValue));
        }
        #endregion
        #endregion Public Properties
    }
}
