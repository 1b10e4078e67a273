/*
 * Mirrors a fixed set of error, timeout and auto-control parameters as typed properties. The
 * constructor builds 29 numeric parameters, adds them to the inherited Parameters list and
 * attaches one shared handler to each. When a parameter reports a new value, the handler finds it
 * by descriptor id, turns the raw value into a bool or an OutputError, stores it in a private
 * field and raises a property-changed notification for the matching property. Getters only read
 * those cached fields. The six disable-control properties and SetCalibrationMode instead pass
 * values to the inherited Set together with the matching parameter object.
 */
using System;
using System.Linq;
using Common.Tools;
using Velmezo.SD7.Parameters.Common;
using Velmezo.SD7.Parameters.Enums;
using RenviRio.Communication;
using RenviRio.Protocol;


namespace Velmezo.SD7.Parameters.ErrorParameters
{
    /// <summary>
    /// Exposes each parameter through a property backed by a cached field. Read-only properties
    /// change only when the handler runs; the disable-control properties can also be written from
    /// outside.
    /// </summary>
    public class ErrorParameterContainer : ParameterContainer, IErrorParameter
    {
        /// <summary>
        /// One parameter object per exposed value, each paired with a same-named ...Value field
        /// below and matched by exactly one case in the handler switch. The ten output-error-state
        /// parameters are built as UI8_Ext and the other nineteen as UI8.
        /// </summary>
        private readonly NumericParameter _downPressureOutputErrorStateParameter;
        private readonly NumericParameter _downPressureDisableAutoControlParameter;
        private readonly NumericParameter _tineSensorErrorParameter;
        private readonly NumericParameter _tineIncreaseOutputErrorStateParameter;
        private readonly NumericParameter _tineDecreaseOutputErrorStateParameter;
        private readonly NumericParameter _tineTimeoutParameter;
        private readonly NumericParameter _tineDisableAutoControlParameter;
        private readonly NumericParameter _pitchSensorErrorParameter;
        private readonly NumericParameter _pitchIncreaseOutputErrorStateParameter;
        private readonly NumericParameter _pitchDecreaseOutputErrorStateParameter;
        private readonly NumericParameter _pitchTimeoutParameter;
        private readonly NumericParameter _pitchDisableAutoControlParameter;
        private readonly NumericParameter _steeringControlErrorParameter;
        private readonly NumericParameter _leftWheelSensorErrorParameter;
        private readonly NumericParameter _leftWheelIncreaseOutputErrorStateParameter;
        private readonly NumericParameter _leftWheelDecreaseOutputErrorStateParameter;
        private readonly NumericParameter _leftWheelTimeoutParameter;
        private readonly NumericParameter _leftWheelDisableAutoControlParameter;
        private readonly NumericParameter _rightWheelSensorErrorParameter;
        private readonly NumericParameter _rightWheelIncreaseOutputErrorStateParameter;
        private readonly NumericParameter _rightWheelDecreaseOutputErrorStateParameter;
        private readonly NumericParameter _rightWheelTimeoutParameter;
        private readonly NumericParameter _rightWheelDisableAutoControlParameter;
        private readonly NumericParameter _leftWingSensorErrorParameter;
        private readonly NumericParameter _rightWingSensorErrorParameter;
        /// <summary>
        /// Latch parameters have no increase/decrease split: one error-state parameter plus
        /// separate left, right and disable-control flags.
        /// </summary>
        private readonly NumericParameter _latchOutputErrorStateParameter;
        private readonly NumericParameter _latchLeftParameter;
        private readonly NumericParameter _latchRightParameter;
        private readonly NumericParameter _latchDisableAutoControlParameter;


        //Values
        private OutputError _downPressureOutputErrorStateValue;
        /// <summary>
        /// Cached, already-converted values read by the public properties. Each keeps its default
        /// (false, or the OutputError with underlying value 0) until the first update for its
        /// parameter reaches the handler, so a getter read before any update returns that default.
        /// </summary>
        private bool _downPressureDisableAutoControlValue;
        private bool _tineSensorErrorValue;
        private OutputError _tineIncreaseOutputErrorStateValue;
        private OutputError _tineDecreaseOutputErrorStateValue;
        private bool _tineTimeoutValue;
        private bool _tineDisableAutoControlValue;
        private bool _pitchSensorErrorValue;
        private OutputError _pitchIncreaseOutputErrorStateValue;
        private OutputError _pitchDecreaseOutputErrorStateValue;
        private bool _pitchTimeoutValue;
        private bool _pitchDisableAutoControlValue;
        /// <summary>
        /// Steering has only this single error flag; no output state, timeout or disable-control
        /// parameter exists for it.
        /// </summary>
        private bool _steeringControlErrorValue;
        private bool _leftWheelSensorErrorValue;
        private OutputError _leftWheelIncreaseOutputErrorStateValue;
        private OutputError _leftWheelDecreaseOutputErrorStateValue;
        private bool _leftWheelTimeoutValue;
        private bool _leftWheelDisableAutoControlValue;
        private bool _rightWheelSensorErrorValue;
        private OutputError _rightWheelIncreaseOutputErrorStateValue;
        private OutputError _rightWheelDecreaseOutputErrorStateValue;
        private bool _rightWheelTimeoutValue;
        private bool _rightWheelDisableAutoControlValue;
        private bool _leftWingSensorErrorValue;
        private bool _rightWingSensorErrorValue;
        private OutputError _latchOutputErrorStateValue;
        private bool _latchLeftValue;
        private bool _latchRightValue;
        private bool _latchDisableAutoControlValue;

        /// <summary>
        /// Runs in three steps whose order matters: create the parameters, add them to Parameters,
        /// then subscribe to every numeric parameter in that list. The container is registered with
        /// the base at PollingPriority.Low.
        /// </summary>
        public ErrorParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection) : base(device,
            deviceConnection, PollingPriority.Low)
        {
            //Create Parameters
            _downPressureOutputErrorStateParameter =
                ParameterFactory.NumParam(ParameterType.UI8_Ext, ParameterId.down_pressure_output__output_err_state,
                    "DownPressureOutputErrorState");

            _downPressureDisableAutoControlParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.down_pressure_output__disable_control,
                    "DownPressureDisableAutoControl");

            _tineSensorErrorParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.tine_sensor__error, "TineSensorError");

            _tineIncreaseOutputErrorStateParameter =
                ParameterFactory.NumParam(ParameterType.UI8_Ext, ParameterId.tine_output__increase_output_err_state,
                    "TineIncreaseOutputErrorState");

            _tineDecreaseOutputErrorStateParameter =
                ParameterFactory.NumParam(ParameterType.UI8_Ext, ParameterId.tine_output__decrease_output_err_state,
                    "TineDecreaseOutputErrorState");


            // Although named a timeout, this parameter is decoded as a flag: the handler stores
            // Convert.ToBoolean of its value, not a duration.
            _tineTimeoutParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.tine_output__auto_movement_timeout,
                    "TineTimeout");

            _tineDisableAutoControlParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.tine_output__disable_control,
                    "TineDisableAutoControl");

            _pitchSensorErrorParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.pitch_sensor__error, "PitchSensorError");

            _pitchIncreaseOutputErrorStateParameter =
                ParameterFactory.NumParam(ParameterType.UI8_Ext, ParameterId.pitch_output__increase_output_err_state,
                    "PitchIncreaseOutputErrorState");

            _pitchDecreaseOutputErrorStateParameter =
                ParameterFactory.NumParam(ParameterType.UI8_Ext, ParameterId.pitch_output__decrease_output_err_state,
                    "PitchDecreaseOutputErrorState");

            _pitchTimeoutParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.pitch_output__auto_movement_timeout,
                    "PitchTimeout");

            _pitchDisableAutoControlParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.pitch_output__disable_control,
                    "PitchDisableAutoControl");

            _steeringControlErrorParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.steering_control__error,
                    "SteeringControlError");

            _leftWheelSensorErrorParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.left_wheel_sensor__error,
                    "LeftWheelSensorError");

            _leftWheelIncreaseOutputErrorStateParameter =
                ParameterFactory.NumParam(ParameterType.UI8_Ext,
                    ParameterId.left_wheel_output__increase_output_err_state,
                    "LeftWheelIncreaseOutputErrorState");

            _leftWheelDecreaseOutputErrorStateParameter =
                ParameterFactory.NumParam(ParameterType.UI8_Ext,
                    ParameterId.left_wheel_output__decrease_output_err_state,
                    "LeftWheelDecreaseOutputErrorState");

            _leftWheelTimeoutParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.left_wheel_output__auto_movement_timeout,
                    "LeftWheelTimeout");

            _leftWheelDisableAutoControlParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.left_wheel_output__disable_control,
                    "LeftWheelDisableAutoControl");

            _rightWheelSensorErrorParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.right_wheel_sensor__error,
                    "RightWheelSensorError");

            _rightWheelIncreaseOutputErrorStateParameter =
                ParameterFactory.NumParam(ParameterType.UI8_Ext,
                    ParameterId.right_wheel_output__increase_output_err_state,
                    "RightWheelIncreaseOutputErrorState");

            _rightWheelDecreaseOutputErrorStateParameter =
                ParameterFactory.NumParam(ParameterType.UI8_Ext,
                    ParameterId.right_wheel_output__decrease_output_err_state,
                    "RightWheelDecreaseOutputErrorState");

            _rightWheelTimeoutParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.right_wheel_output__auto_movement_timeout,
                    "RightWheelTimeout");

            _rightWheelDisableAutoControlParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.right_wheel_output__disable_control,
                    "RightWheelDisableAutoControl");


            // The wing sensors only report error flags; unlike the wheels they have no output or
            // disable-control parameters here.
            _leftWingSensorErrorParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.left_wing_sensor__error,
                    "LeftWingSensorError");

            _rightWingSensorErrorParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.right_wing_sensor__error,
                    "RightWingSensorError");

            _latchOutputErrorStateParameter =
                ParameterFactory.NumParam(ParameterType.UI8_Ext, ParameterId.latch_output__output_err_state,
                    "LatchOutputErrorState");

            // Left and right latch are separate UI8 parameters, each decoded to its own bool in
            // the handler.
            _latchLeftParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.latch_output__latch_left,
                    "LatchLeft");

            _latchRightParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.latch_output__latch_right,
                    "LatchRight");

            _latchDisableAutoControlParameter =
                ParameterFactory.NumParam(ParameterType.UI8, ParameterId.latch_output__disable_control,
                    "LatchDisableAutoControl");


            // A parameter created above but not added here would never be subscribed by the loop
            // below, so its cached field would stay at its default forever.
            Parameters.Add(_downPressureOutputErrorStateParameter);
            Parameters.Add(_downPressureDisableAutoControlParameter);
            Parameters.Add(_tineSensorErrorParameter);
            Parameters.Add(_tineIncreaseOutputErrorStateParameter);
            Parameters.Add(_tineDecreaseOutputErrorStateParameter);
            Parameters.Add(_tineTimeoutParameter);
            Parameters.Add(_tineDisableAutoControlParameter);
            Parameters.Add(_pitchSensorErrorParameter);
            Parameters.Add(_pitchIncreaseOutputErrorStateParameter);
            Parameters.Add(_pitchDecreaseOutputErrorStateParameter);
            Parameters.Add(_pitchTimeoutParameter);
            Parameters.Add(_pitchDisableAutoControlParameter);
            Parameters.Add(_steeringControlErrorParameter);
            Parameters.Add(_leftWheelSensorErrorParameter);
            Parameters.Add(_leftWheelIncreaseOutputErrorStateParameter);
            Parameters.Add(_leftWheelDecreaseOutputErrorStateParameter);
            Parameters.Add(_leftWheelTimeoutParameter);
            Parameters.Add(_leftWheelDisableAutoControlParameter);
            Parameters.Add(_rightWheelSensorErrorParameter);
            Parameters.Add(_rightWheelIncreaseOutputErrorStateParameter);
            Parameters.Add(_rightWheelDecreaseOutputErrorStateParameter);
            Parameters.Add(_rightWheelTimeoutParameter);
            Parameters.Add(_rightWheelDisableAutoControlParameter);
            Parameters.Add(_leftWingSensorErrorParameter);
            Parameters.Add(_rightWingSensorErrorParameter);
            Parameters.Add(_latchOutputErrorStateParameter);
            Parameters.Add(_latchLeftParameter);
            Parameters.Add(_latchRightParameter);
            Parameters.Add(_latchDisableAutoControlParameter);


            // RequestUpdate and ContainerType are not declared in this class, so they come from
            // ParameterContainer; they are set only after the list is complete.
            RequestUpdate = true;
            ContainerType = ContainerId.Error;

            // Subscribes once per numeric parameter present in the list at this moment; a
            // parameter added to Parameters later gets no handler. Any numeric parameter in the
            // list must also have a case in the switch, or its first update reaches the default
            // branch and throws.
            foreach (var p in Parameters.OfType<NumericParameter>())
                p.ValueUpdated += OnParameterOnValueUpdated;
        }

        /// <summary>
        /// Shared handler for all subscribed parameters: it ignores the event payload's meaning and
        /// rereads parameter.Value, decodes it by id, updates one cached field and then notifies
        /// under that property's name.
        /// </summary>
        private void OnParameterOnValueUpdated(object sender, uint u)
        {
            // The as-cast yields null for any sender that is not a NumericParameter, and the
            // handler then returns without touching state.
            var parameter = sender as NumericParameter;
            if (parameter == null) return;

            // Descriptor ids are cast straight to ParameterId with no check, so an id outside the
            // enum still reaches the switch and falls to the default branch.
            var parameterId = (ParameterId)parameter.Descriptor.Id;
            switch (parameterId)
            {
                case ParameterId.down_pressure_output__output_err_state:
                    // Output error states go through Convert.ToUInt16 and then an enum cast; for
                    // example a numeric Value of 3 is stored as (OutputError)3 whether or not that
                    // member is named. A value above 65535 or below zero makes Convert.ToUInt16
                    // throw OverflowException before the field changes.
                    _downPressureOutputErrorStateValue = (OutputError)Convert.ToUInt16(parameter.Value);
                    // The field is written before the notification is raised, so a listener that
                    // reads the property sees the new value.
                    FirePropertyChangedEvent(nameof(DownPressureOutputErrorStateValue));
                    break;

                case ParameterId.down_pressure_output__disable_control:
                    // For a numeric Value, Convert.ToBoolean gives false for 0 and true for any
                    // other number, so 1 and 2 both become true.
                    _downPressureDisableAutoControlValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(DownPressureDisableAutoControlValue));
                    break;

                case ParameterId.tine_sensor__error:
                    _tineSensorErrorValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(TineSensorErrorValue));
                    break;

                case ParameterId.tine_output__increase_output_err_state:
                    // Increase and decrease outputs of the tine are decoded separately; each has
                    // its own id, field and notification.
                    _tineIncreaseOutputErrorStateValue = (OutputError)Convert.ToUInt16(parameter.Value);
                    FirePropertyChangedEvent(nameof(TineIncreaseOutputErrorStateValue));
                    break;

                case ParameterId.tine_output__decrease_output_err_state:
                    _tineDecreaseOutputErrorStateValue = (OutputError)Convert.ToUInt16(parameter.Value);
                    FirePropertyChangedEvent(nameof(TineDecreaseOutputErrorStateValue));
                    break;

                case ParameterId.tine_output__auto_movement_timeout:
                    // The timeout id is decoded with Convert.ToBoolean like the error flags, so
                    // the property only says whether the value is nonzero.
                    _tineTimeoutValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(TineTimeoutValue));
                    break;

                case ParameterId.tine_output__disable_control:
                    // Besides device updates, this field is also written through
                    // TineDisableAutoControlValue's setter via Set; both paths end in the same
                    // field.
                    _tineDisableAutoControlValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(TineDisableAutoControlValue));
                    break;

                case ParameterId.pitch_sensor__error:
                    _pitchSensorErrorValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(PitchSensorErrorValue));
                    break;

                case ParameterId.pitch_output__increase_output_err_state:
                    _pitchIncreaseOutputErrorStateValue = (OutputError)Convert.ToUInt16(parameter.Value);
                    FirePropertyChangedEvent(nameof(PitchIncreaseOutputErrorStateValue));
                    break;

                case ParameterId.pitch_output__decrease_output_err_state:
                    _pitchDecreaseOutputErrorStateValue = (OutputError)Convert.ToUInt16(parameter.Value);
                    FirePropertyChangedEvent(nameof(PitchDecreaseOutputErrorStateValue));
                    break;

                case ParameterId.pitch_output__auto_movement_timeout:
                    _pitchTimeoutValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(PitchTimeoutValue));
                    break;

                case ParameterId.pitch_output__disable_control:
                    _pitchDisableAutoControlValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(PitchDisableAutoControlValue));
                    break;

                case ParameterId.steering_control__error:
                    // The single steering flag is decoded the same way as the sensor errors: zero
                    // is false, anything else true.
                    _steeringControlErrorValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(SteeringControlErrorValue));
                    break;

                case ParameterId.left_wheel_sensor__error:
                    _leftWheelSensorErrorValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(LeftWheelSensorErrorValue));
                    break;

                case ParameterId.left_wheel_output__increase_output_err_state:
                    // The wheel cases repeat the tine and pitch pattern: one sensor flag, two
                    // output error states, a timeout flag and a disable-control flag per wheel.
                    _leftWheelIncreaseOutputErrorStateValue = (OutputError)Convert.ToUInt16(parameter.Value);
                    FirePropertyChangedEvent(nameof(LeftWheelIncreaseOutputErrorStateValue));
                    break;

                case ParameterId.left_wheel_output__decrease_output_err_state:
                    _leftWheelDecreaseOutputErrorStateValue = (OutputError)Convert.ToUInt16(parameter.Value);
                    FirePropertyChangedEvent(nameof(LeftWheelDecreaseOutputErrorStateValue));
                    break;

                case ParameterId.left_wheel_output__auto_movement_timeout:
                    _leftWheelTimeoutValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(LeftWheelTimeoutValue));
                    break;

                case ParameterId.left_wheel_output__disable_control:
                    _leftWheelDisableAutoControlValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(LeftWheelDisableAutoControlValue));
                    break;

                case ParameterId.right_wheel_sensor__error:
                    _rightWheelSensorErrorValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(RightWheelSensorErrorValue));
                    break;

                case ParameterId.right_wheel_output__increase_output_err_state:
                    _rightWheelIncreaseOutputErrorStateValue = (OutputError)Convert.ToUInt16(parameter.Value);
                    FirePropertyChangedEvent(nameof(RightWheelIncreaseOutputErrorStateValue));
                    break;

                case ParameterId.right_wheel_output__decrease_output_err_state:
                    _rightWheelDecreaseOutputErrorStateValue = (OutputError)Convert.ToUInt16(parameter.Value);
                    FirePropertyChangedEvent(nameof(RightWheelDecreaseOutputErrorStateValue));
                    break;

                case ParameterId.right_wheel_output__auto_movement_timeout:
                    _rightWheelTimeoutValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(RightWheelTimeoutValue));
                    break;

                case ParameterId.right_wheel_output__disable_control:
                    _rightWheelDisableAutoControlValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(RightWheelDisableAutoControlValue));
                    break;

                case ParameterId.left_wing_sensor__error:
                    _leftWingSensorErrorValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(LeftWingSensorErrorValue));
                    break;

                case ParameterId.right_wing_sensor__error:
                    _rightWingSensorErrorValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(RightWingSensorErrorValue));
                    break;

                case ParameterId.latch_output__output_err_state:
                    // The latch's single output error state uses the same UInt16-then-enum
                    // conversion and overflow rule as the other error-state cases.
                    _latchOutputErrorStateValue = (OutputError)Convert.ToUInt16(parameter.Value);
                    FirePropertyChangedEvent(nameof(LatchOutputErrorStateValue));
                    break;

                case ParameterId.latch_output__latch_left:
                    // Left and right latch values are tracked independently, so a change to one
                    // raises a notification only for its own property.
                    _latchLeftValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(LatchLeftValue));
                    break;

                case ParameterId.latch_output__latch_right:
                    _latchRightValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(LatchRightValue));
                    break;

                case ParameterId.latch_output__disable_control:
                    _latchDisableAutoControlValue = Convert.ToBoolean(parameter.Value);
                    FirePropertyChangedEvent(nameof(LatchDisableAutoControlValue));
                    break;

                default:
                    // Reached only for an id with no case above; the exception propagates out of
                    // the ValueUpdated event raise, and no field or notification changes.
                    throw new ArgumentOutOfRangeException();
            }

        }


        /// <summary>
        /// Read-only: it reflects the last value the handler decoded and has no setter, so it
        /// cannot be written through this class.
        /// </summary>
        public OutputError DownPressureOutputErrorStateValue => _downPressureOutputErrorStateValue;
        /// <summary>
        /// One of six read-write properties; the getter returns the cached field and the setter
        /// hands that field by reference, the new value, the matching parameter and the property
        /// name to the inherited Set.
        /// </summary>
        public bool DownPressureDisableAutoControlValue
        {
            get => _downPressureDisableAutoControlValue;
            // Set receives the field by ref, so the cached value is changed through it rather than
            // by this setter; the nameof argument keeps the notification name in step with the
            // property.
            set => Set(ref _downPressureDisableAutoControlValue, value, _downPressureDisableAutoControlParameter,
                nameof(DownPressureDisableAutoControlValue));
        }

        /// <summary>
        /// Writes the same flag into four disable-control properties through their setters, in the
        /// order left wheel, right wheel, tine, pitch; each assignment runs its own Set call. The
        /// down-pressure and latch disable-control flags are left unchanged, so calibration mode
        /// affects only those four.
        /// </summary>
        public void SetCalibrationMode(bool enabled)
        {
            LeftWheelDisableAutoControlValue = enabled;
            RightWheelDisableAutoControlValue = enabled;
            TineDisableAutoControlValue = enabled;
            PitchDisableAutoControlValue = enabled;

        }

        /// <summary>
        /// Tine status getters return cached fields only and change solely when the handler decodes
        /// a new value for the matching id.
        /// </summary>
        public bool TineSensorErrorValue => _tineSensorErrorValue;
        public OutputError TineIncreaseOutputErrorStateValue => _tineIncreaseOutputErrorStateValue;
        public OutputError TineDecreaseOutputErrorStateValue => _tineDecreaseOutputErrorStateValue;
        public bool TineTimeoutValue => _tineTimeoutValue;
        /// <summary>
        /// Settable like the other disable-control flags; SetCalibrationMode also writes it.
        /// </summary>
        public bool TineDisableAutoControlValue
        {
            get => _tineDisableAutoControlValue;
            set => Set(ref _tineDisableAutoControlValue, value, _tineDisableAutoControlParameter,
                nameof(TineDisableAutoControlValue));
        }

        /// <summary>
        /// Pitch status getters follow the same cache-only pattern as the tine block above.
        /// </summary>
        public bool PitchSensorErrorValue => _pitchSensorErrorValue;
        public OutputError PitchIncreaseOutputErrorStateValue => _pitchIncreaseOutputErrorStateValue;
        public OutputError PitchDecreaseOutputErrorStateValue => _pitchDecreaseOutputErrorStateValue;
        public bool PitchTimeoutValue => _pitchTimeoutValue;
        /// <summary>
        /// Also written by SetCalibrationMode along with the tine and both wheel flags.
        /// </summary>
        public bool PitchDisableAutoControlValue
        {
            get => _pitchDisableAutoControlValue;
            set => Set(ref _pitchDisableAutoControlValue, value, _pitchDisableAutoControlParameter,
                nameof(PitchDisableAutoControlValue));
        }

        /// <summary>
        /// Steering and left wheel status come from the handler's cached fields; none of these
        /// getters reads the parameter objects directly.
        /// </summary>
        public bool SteeringControlErrorValue => _steeringControlErrorValue;
        public bool LeftWheelSensorErrorValue => _leftWheelSensorErrorValue;
        public OutputError LeftWheelIncreaseOutputErrorStateValue => _leftWheelIncreaseOutputErrorStateValue;
        public OutputError LeftWheelDecreaseOutputErrorStateValue => _leftWheelDecreaseOutputErrorStateValue;
        public bool LeftWheelTimeoutValue => _leftWheelTimeoutValue;
        /// <summary>
        /// Written by SetCalibrationMode as its first assignment.
        /// </summary>
        public bool LeftWheelDisableAutoControlValue
        {
            get => _leftWheelDisableAutoControlValue;
            set => Set(ref _leftWheelDisableAutoControlValue, value, _leftWheelDisableAutoControlParameter,
                nameof(LeftWheelDisableAutoControlValue));
        }

        /// <summary>
        /// Right wheel status getters mirror the left wheel block, each backed by its own field and
        /// id.
        /// </summary>
        public bool RightWheelSensorErrorValue => _rightWheelSensorErrorValue;
        public OutputError RightWheelIncreaseOutputErrorStateValue => _rightWheelIncreaseOutputErrorStateValue;
        public OutputError RightWheelDecreaseOutputErrorStateValue => _rightWheelDecreaseOutputErrorStateValue;
        public bool RightWheelTimeoutValue => _rightWheelTimeoutValue;
        /// <summary>
        /// Written by SetCalibrationMode right after the left wheel flag.
        /// </summary>
        public bool RightWheelDisableAutoControlValue
        {
            get => _rightWheelDisableAutoControlValue;
            set => Set(ref _rightWheelDisableAutoControlValue, value, _rightWheelDisableAutoControlParameter,
                nameof(RightWheelDisableAutoControlValue));
        }

        /// <summary>
        /// Wing errors, latch error state and latch left/right are read-only here; only latch
        /// disable-control below is writable.
        /// </summary>
        public bool LeftWingSensorErrorValue => _leftWingSensorErrorValue;
        public bool RightWingSensorErrorValue => _rightWingSensorErrorValue;
        public OutputError LatchOutputErrorStateValue => _latchOutputErrorStateValue;
        public bool LatchLeftValue => _latchLeftValue;
        public bool LatchRightValue => _latchRightValue;
        /// <summary>
        /// Writable through Set like the other disable-control flags, but SetCalibrationMode does
        /// not touch it, so it must be set on its own.
        /// </summary>
        public bool LatchDisableAutoControlValue
        {
            get => _latchDisableAutoControlValue;
            // Same Set pattern as the other setters, bound to the latch disable-control parameter
            // and its property name.
            set => Set(ref _latchDisableAutoControlValue, value, _latchDisableAutoControlParameter,
                nameof(LatchDisableAutoControlValue));
        }
    }
}
