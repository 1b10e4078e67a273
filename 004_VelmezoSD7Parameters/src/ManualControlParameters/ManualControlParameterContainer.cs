/*
 * Keeps a typed, change-notifying mirror of a device's manual-control parameters for down
 * pressure, pitch, tines, both wheels, the latch and VT connection. The constructor builds each
 * NumericParameter through ParameterFactory and adds it to the inherited Parameters list. Only
 * then does it subscribe OnParameterOnValueUpdated to every NumericParameter there. On a reading,
 * the handler matches the descriptor id, converts the value to a bool, decimal or enum, writes the
 * backing field and raises a property-changed notification. Writable properties instead pass the
 * new value and its parameter to the inherited Set or SetEnumAsByte, while getter-only properties
 * (output commands, model position, PID target flags) change only through the handler.
 */
using System;
using System.Linq;
using Common.Tools;
using Velmezo.SD7.Parameters.Common;
using Velmezo.SD7.Parameters.Enums;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace Velmezo.SD7.Parameters.ManualControlParameters
{
    /// <summary>
    /// Each public ...Value property is backed by one private field below. Parameters, Set,
    /// SetEnumAsByte, FirePropertyChangedEvent, RequestUpdate and ContainerType are not declared in
    /// this class and come from the ParameterContainer base.
    /// </summary>
    public class ManualControlParameterContainer : ParameterContainer, IManualControlParameter
    {
        #region Parameter Declarations
        
        /// <summary>
        /// Device-side handles, each assigned once in the constructor. The update handler finds the
        /// matching backing value by Descriptor.Id, not by comparing against these fields, so the
        /// ParameterId passed to NumParam is what links a reading to its property.
        /// </summary>
        private readonly NumericParameter _downPressureReverseOutputParameter;
        private readonly NumericParameter _downPressureManualControlPercentParameter;
        private readonly NumericParameter _downPressureManualConfirmParameter;
        private readonly NumericParameter _downPressureOutputCommandParameter;
        private readonly NumericParameter _downPressureModelPositionParameter;
        /// <summary>
        /// The pitch and both wheel groups share one shape: increase and decrease flags, a manual
        /// speed, a manual confirm position, an output command and a PID target flag. The tine
        /// group has the flags, speed, confirm and PID target, plus start phasing.
        /// </summary>
        private readonly NumericParameter _pitchManualIncreaseParameter;
        private readonly NumericParameter _pitchManualDecreaseParameter;
        private readonly NumericParameter _pitchManualSpeedParameter;
        private readonly NumericParameter _pitchManualConfirmParameter;
        private readonly NumericParameter _pitchOutputCommandParameter;
        private readonly NumericParameter _pitchPidTargetReachedParameter;
        private readonly NumericParameter _tineManualIncreaseParameter;
        private readonly NumericParameter _tineManualDecreaseParameter;
        private readonly NumericParameter _tineManualSpeedParameter;
        private readonly NumericParameter _tineManualConfirmParameter;
        private readonly NumericParameter _tineOutputCommandParameter;
        private readonly NumericParameter _tinePidTargetReachedParameter;
        private readonly NumericParameter _tineStartPhasingParameter;
        private readonly NumericParameter _leftWheelManualIncreaseParameter;
        private readonly NumericParameter _leftWheelManualDecreaseParameter;
        private readonly NumericParameter _leftWheelManualSpeedParameter;
        private readonly NumericParameter _leftWheelManualConfirmParameter;
        private readonly NumericParameter _leftWheelOutputCommandParameter;
        private readonly NumericParameter _leftWheelPidTargetReachedParameter;
        private readonly NumericParameter _rightWheelManualIncreaseParameter;
        private readonly NumericParameter _rightWheelManualDecreaseParameter;
        private readonly NumericParameter _rightWheelManualSpeedParameter;
        private readonly NumericParameter _rightWheelManualConfirmParameter;
        private readonly NumericParameter _rightWheelOutputCommandParameter;
        private readonly NumericParameter _rightWheelPidTargetReachedParameter;
        /// <summary>
        /// Latch group: a manual open flag, a duty cycle and an output command.
        /// </summary>
        private readonly NumericParameter _latchManualOpenParameter;
        private readonly NumericParameter _latchDutyCycleParameter;
        private readonly NumericParameter _latchOutputCommandParameter;
        /// <summary>
        /// Connection flag for the VT; it is kept in this container next to the outputs and is
        /// writable through VTConnectedValue.
        /// </summary>
        private readonly NumericParameter _vtConnectedParameter;

        /// <summary>
        /// Backing fields for the public properties. The update handler writes them straight from
        /// device readings, and the writable properties pass them by ref to Set or SetEnumAsByte.
        /// Until the first reading arrives, each holds its C# default (false, 0 or the enum's zero
        /// value), except for the two latch initializers below.
        /// </summary>
        private bool _downPressureReverseOutputValue;
        private decimal _downPressureManualControlPercentValue;
        private ManualConfirmPosition _downPressureManualConfirmValue;
        private DownPressureOutputCommand _downPressureOutputCommandValue;
        private decimal _downPressureModelPositionValue;
        /// <summary>
        /// Pitch values, in the same order as their parameters; each is replaced whenever its
        /// matching pitch_output reading arrives.
        /// </summary>
        private bool _pitchManualIncreaseValue;
        private bool _pitchManualDecreaseValue;
        private decimal _pitchManualSpeedValue;
        private ManualConfirmPosition _pitchManualConfirmValue;
        private OutputCommand _pitchOutputCommandValue;
        private bool _pitchPidTargetReachedValue;
        private bool _tineManualIncreaseValue;
        private bool _tineManualDecreaseValue;
        private decimal _tineManualSpeedValue;
        private ManualConfirmPosition _tineManualConfirmValue;
        /// <summary>
        /// Getter-only flags like this one are written only by the update handler.
        /// </summary>
        private bool _tinePidTargetReachedValue;
        private bool _tineStartPhasingValue;
        private bool _leftWheelManualIncreaseValue;
        private bool _leftWheelManualDecreaseValue;
        private decimal _leftWheelManualSpeedValue;
        private ManualConfirmPosition _leftWheelManualConfirmValue;
        private OutputCommand _leftWheelOutputCommandValue;
        private bool _leftWheelPidTargetReachedValue;
        private bool _rightWheelManualIncreaseValue;
        private bool _rightWheelManualDecreaseValue;
        private decimal _rightWheelManualSpeedValue;
        private ManualConfirmPosition _rightWheelManualConfirmValue;
        private OutputCommand _rightWheelOutputCommandValue;
        private bool _rightWheelPidTargetReachedValue;
        private bool _latchManualOpenValue;
        /// <summary>
        /// Starts at 100 instead of 0, so LatchDutyCycleValue reads 100 before any device reading.
        /// The first latch_output__max_output_duty_cycle update replaces it with the
        /// GetDecimalValue result.
        /// </summary>
        private decimal _latchDutyCycleValue = 100;
        /// <summary>
        /// Starts at Close instead of the enum's zero value. LatchOutputCommandValue has only a
        /// getter, so this changes only when a latch_output__command reading arrives.
        /// </summary>
        private LatchOutputCommand _latchOutputCommandValue = LatchOutputCommand.Close;
        private bool _vtConnectedValue;
        #endregion

        /// <summary>
        /// Registers the container with the base at PollingPriority.High. The steps run in a fixed
        /// order: create every parameter, add each to Parameters, set the container flags, then
        /// subscribe. Because the subscription loop reads Parameters, a parameter added after the
        /// loop would never feed its backing field.
        /// </summary>
        public ManualControlParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection) : 
            base(device, deviceConnection, PollingPriority.High)
        {
            #region Parameter Creation for ManualControlParameterContainer
            
            // The arguments are the wire type, the ParameterId the handler switches on, a name
            // string and a final 0 or 1. In this constructor, 1 appears exactly on the parameters
            // the handler reads with GetDecimalValue (percent, model position, four manual speeds,
            // duty cycle). 0 appears on those it converts with Convert.ToBoolean or
            // Convert.ToUInt16. The name is the property name without its Value suffix, so it
            // differs from the string passed to FirePropertyChangedEvent.
            _downPressureReverseOutputParameter = ParameterFactory.NumParam(
                ParameterType.Byte,
                ParameterId.down_pressure_output__reverse_output,
                "DownPressureReverseOutput",
                0);
            // A Float on the wire that surfaces as a decimal through GetDecimalValue; it is
            // writable through DownPressureManualControlPercentValue.
            _downPressureManualControlPercentParameter = ParameterFactory.NumParam(
                ParameterType.Float,
                ParameterId.down_pressure_output__manual_control_percent,
                "DownPressureManualControlPercent",
                1);
            // Integer on the wire, stored as ManualConfirmPosition. Its property writes through
            // SetEnumAsByte rather than Set, as the pitch, tine and wheel confirm parameters also
            // do.
            _downPressureManualConfirmParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.down_pressure_output__manual_confirm,
                "DownPressureManualConfirm",
                0);
            // Readings become DownPressureOutputCommand, an enum distinct from the OutputCommand
            // used by pitch and both wheels. The matching property is getter-only.
            _downPressureOutputCommandParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.down_pressure_output__command,
                "DownPressureOutputCommand",
                0);
            // An Int16 position read through GetDecimalValue. It is getter-only, so nothing in
            // this class writes it except the handler.
            _downPressureModelPositionParameter = ParameterFactory.NumParam(
                ParameterType.Int16,
                ParameterId.down_pressure_output__model_position,
                "DownPressureModelPosition",
                1);
            // Increase and decrease are separate Byte flags, each read as a bool and written
            // through its own property. Nothing in this class keeps both from being true at once.
            _pitchManualIncreaseParameter = ParameterFactory.NumParam(
                ParameterType.Byte,
                ParameterId.pitch_output__manual_increase,
                "PitchManualIncrease",
                0);
            _pitchManualDecreaseParameter = ParameterFactory.NumParam(
                ParameterType.Byte,
                ParameterId.pitch_output__manual_decrease,
                "PitchManualDecrease",
                0);
            // An Int16 speed surfaced as a decimal; the setter passes the decimal to Set together
            // with this parameter, with no range check in this class.
            _pitchManualSpeedParameter = ParameterFactory.NumParam(
                ParameterType.Int16,
                ParameterId.pitch_output__manual_speed,
                "PitchManualSpeed",
                1);
            _pitchManualConfirmParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.pitch_output__manual_confirm,
                "PitchManualConfirm",
                0);
            _pitchOutputCommandParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.pitch_output__command,
                "PitchOutputCommand",
                0);
            // Declared as Integer but reduced to a bool by the handler. With a numeric Value, any
            // non-zero reading sets the flag. The property is getter-only.
            _pitchPidTargetReachedParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.pitch_output__pid_target_reached,
                "PitchPidTargetReached",
                0);
            _tineManualIncreaseParameter = ParameterFactory.NumParam(
                ParameterType.Byte,
                ParameterId.tine_output__manual_increase,
                "TineManualIncrease",
                0);
            _tineManualDecreaseParameter = ParameterFactory.NumParam(
                ParameterType.Byte,
                ParameterId.tine_output__manual_decrease,
                "TineManualDecrease",
                0);
            _tineManualSpeedParameter = ParameterFactory.NumParam(
                ParameterType.Int16,
                ParameterId.tine_output__manual_speed,
                "TineManualSpeed",
                1);
            _tineManualConfirmParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.tine_output__manual_confirm,
                "TineManualConfirm",
                0);
            _tinePidTargetReachedParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.tine_output__pid_target_reached,
                "TinePidTargetReached",
                0);
            // Start phasing is a writable Byte flag, unlike the getter-only tine PID target flag
            // before it.
            _tineStartPhasingParameter = ParameterFactory.NumParam(
                ParameterType.Byte,
                ParameterId.tine_output__start_phasing,
                "TineStartPhasing",
                0);
            // The left wheel ids follow the pitch pattern with the left_wheel_output prefix, and
            // the right wheel block repeats them with right_wheel_output. Keep the two blocks
            // matched in creation, Parameters.Add, the handler and the properties.
            _leftWheelManualIncreaseParameter = ParameterFactory.NumParam(
                ParameterType.Byte,
                ParameterId.left_wheel_output__manual_increase,
                "LeftWheelManualIncrease",
                0);
            _leftWheelManualDecreaseParameter = ParameterFactory.NumParam(
                ParameterType.Byte,
                ParameterId.left_wheel_output__manual_decrease,
                "LeftWheelManualDecrease",
                0);
            _leftWheelManualSpeedParameter = ParameterFactory.NumParam(
                ParameterType.Int16,
                ParameterId.left_wheel_output__manual_speed,
                "LeftWheelManualSpeed",
                1);
            _leftWheelManualConfirmParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.left_wheel_output__manual_confirm,
                "LeftWheelManualConfirm",
                0);
            _leftWheelOutputCommandParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.left_wheel_output__command,
                "LeftWheelOutputCommand",
                0);
            _leftWheelPidTargetReachedParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.left_wheel_output__pid_target_reached,
                "LeftWheelPidTargetReached",
                0);
            _rightWheelManualIncreaseParameter = ParameterFactory.NumParam(
                ParameterType.Byte,
                ParameterId.right_wheel_output__manual_increase,
                "RightWheelManualIncrease",
                0);
            _rightWheelManualDecreaseParameter = ParameterFactory.NumParam(
                ParameterType.Byte,
                ParameterId.right_wheel_output__manual_decrease,
                "RightWheelManualDecrease",
                0);
            _rightWheelManualSpeedParameter = ParameterFactory.NumParam(
                ParameterType.Int16,
                ParameterId.right_wheel_output__manual_speed,
                "RightWheelManualSpeed",
                1);
            _rightWheelManualConfirmParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.right_wheel_output__manual_confirm,
                "RightWheelManualConfirm",
                0);
            _rightWheelOutputCommandParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.right_wheel_output__command,
                "RightWheelOutputCommand",
                0);
            _rightWheelPidTargetReachedParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.right_wheel_output__pid_target_reached,
                "RightWheelPidTargetReached",
                0);
            // The manual open flag is a Byte, read as a bool and written through
            // LatchManualOpenValue.
            _latchManualOpenParameter = ParameterFactory.NumParam(
                ParameterType.Byte,
                ParameterId.latch_output__latch_manual_open,
                "LatchManualOpen",
                0);
            // The duty cycle is a Uint16, as the restricted container defines the same id (the
            // factory allows one definition per id), and is read through GetDecimalValue like
            // the other numeric values.
            _latchDutyCycleParameter = ParameterFactory.NumParam(
                ParameterType.Uint16,
                ParameterId.latch_output__max_output_duty_cycle,
                "LatchDutyCycle",
                1);
            // Integer readings become LatchOutputCommand and replace the Close initializer of the
            // backing field.
            _latchOutputCommandParameter = ParameterFactory.NumParam(
                ParameterType.Integer,
                ParameterId.latch_output__command,
                "LatchOutputCommand",
                0);
            // Unlike the others, this id has no output-group prefix. It is a Byte flag read as a
            // bool and writable through VTConnectedValue.
            _vtConnectedParameter = ParameterFactory.NumParam(
                ParameterType.Byte,
                ParameterId.vt_connected,
                "VTConnected",
                0);
            
            // Every parameter must land in Parameters before the subscription loop, since that
            // loop only walks this list. A parameter left out would never reach
            // OnParameterOnValueUpdated, and its property would keep its initial value.
            Parameters.Add(_downPressureReverseOutputParameter);
            Parameters.Add(_downPressureManualControlPercentParameter);
            Parameters.Add(_downPressureManualConfirmParameter);
            Parameters.Add(_downPressureOutputCommandParameter);
            Parameters.Add(_downPressureModelPositionParameter);
            Parameters.Add(_pitchManualIncreaseParameter);
            Parameters.Add(_pitchManualDecreaseParameter);
            Parameters.Add(_pitchManualSpeedParameter);
            Parameters.Add(_pitchManualConfirmParameter);
            Parameters.Add(_pitchOutputCommandParameter);
            Parameters.Add(_pitchPidTargetReachedParameter);
            Parameters.Add(_tineManualIncreaseParameter);
            Parameters.Add(_tineManualDecreaseParameter);
            Parameters.Add(_tineManualSpeedParameter);
            Parameters.Add(_tineManualConfirmParameter);
            Parameters.Add(_tinePidTargetReachedParameter);
            Parameters.Add(_tineStartPhasingParameter);
            Parameters.Add(_leftWheelManualIncreaseParameter);
            Parameters.Add(_leftWheelManualDecreaseParameter);
            Parameters.Add(_leftWheelManualSpeedParameter);
            Parameters.Add(_leftWheelManualConfirmParameter);
            Parameters.Add(_leftWheelOutputCommandParameter);
            Parameters.Add(_leftWheelPidTargetReachedParameter);
            Parameters.Add(_rightWheelManualIncreaseParameter);
            Parameters.Add(_rightWheelManualDecreaseParameter);
            Parameters.Add(_rightWheelManualSpeedParameter);
            Parameters.Add(_rightWheelManualConfirmParameter);
            Parameters.Add(_rightWheelOutputCommandParameter);
            Parameters.Add(_rightWheelPidTargetReachedParameter);
            Parameters.Add(_latchManualOpenParameter);
            Parameters.Add(_latchDutyCycleParameter);
            Parameters.Add(_latchOutputCommandParameter);
            Parameters.Add(_vtConnectedParameter);

            RequestUpdate = false;
            ContainerType = ContainerId.ManualControl;
            // OfType walks every NumericParameter in the whole Parameters list. The handler throws
            // for any descriptor id without a case, so adding a parameter to this list also
            // requires adding a case in the handler.
            foreach (var param in Parameters.OfType<NumericParameter>())
            {
                // One shared handler serves every parameter and tells them apart by the sender's
                // descriptor id.
                param.ValueUpdated += OnParameterOnValueUpdated;
            }
            
            #endregion
        }
        
        /// <summary>
        /// Runs for each ValueUpdated raised by a subscribed parameter. It picks the case by id,
        /// converts the reading and writes the backing field directly instead of going through the
        /// property setter, so Set is not called for an incoming value. It then raises the
        /// notification under the property's exact name.
        /// </summary>
        private void OnParameterOnValueUpdated(object sender, uint u)
        {
            // A sender that is not a NumericParameter, including null, is ignored, with no
            // exception and no notification.
            if (sender is not NumericParameter param)
            {
                // Returning here leaves every backing field and every listener untouched.
                return;
            }
            
            // The cast from Descriptor.Id to ParameterId never fails by itself, so an id with no
            // matching case falls through to default.
            switch ((ParameterId)param.Descriptor.Id)
            {
                // Boolean cases use Convert.ToBoolean. For a numeric Value it yields true on any
                // non-zero reading: 1 and 2 both give true, and 0 gives false.
                case ParameterId.down_pressure_output__reverse_output:
                    _downPressureReverseOutputValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("DownPressureReverseOutputValue");
                    break;
                // Decimal cases use GetDecimalValue, which is the same reading path for the Float,
                // Int16 and Uint16 parameters of this container.
                case ParameterId.down_pressure_output__manual_control_percent:
                    _downPressureManualControlPercentValue = param.GetDecimalValue();
                    FirePropertyChangedEvent("DownPressureManualControlPercentValue");
                    break;
                // Enum cases go through Convert.ToUInt16 and then a cast. The cast checks no
                // membership, so a reading of 9 with no matching member is stored as
                // (ManualConfirmPosition)9. Convert.ToUInt16 throws OverflowException for a
                // numeric value below 0 or above 65535, before the field or notification changes.
                case ParameterId.down_pressure_output__manual_confirm:
                    _downPressureManualConfirmValue = (ManualConfirmPosition)(Convert.ToUInt16(param.Value));
                    FirePropertyChangedEvent("DownPressureManualConfirmValue");
                    break;
                // Converted to DownPressureOutputCommand. This field has no setter path, so this
                // case is its only writer.
                case ParameterId.down_pressure_output__command:
                    _downPressureOutputCommandValue = (DownPressureOutputCommand)(Convert.ToUInt16(param.Value));
                    FirePropertyChangedEvent("DownPressureOutputCommandValue");
                    break;
                case ParameterId.down_pressure_output__model_position:
                    _downPressureModelPositionValue = param.GetDecimalValue();
                    FirePropertyChangedEvent("DownPressureModelPositionValue");
                    break;
                case ParameterId.pitch_output__manual_increase:
                    _pitchManualIncreaseValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("PitchManualIncreaseValue");
                    break;
                case ParameterId.pitch_output__manual_decrease:
                    _pitchManualDecreaseValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("PitchManualDecreaseValue");
                    break;
                // Trace: a pitch_output__manual_speed reading arrives, and GetDecimalValue
                // supplies the decimal, which is stored in _pitchManualSpeedValue. The
                // notification then names PitchManualSpeedValue, whose getter returns the new
                // value to listeners.
                case ParameterId.pitch_output__manual_speed:
                    _pitchManualSpeedValue = param.GetDecimalValue();
                    FirePropertyChangedEvent("PitchManualSpeedValue");
                    break;
                case ParameterId.pitch_output__manual_confirm:
                    _pitchManualConfirmValue = (ManualConfirmPosition)(Convert.ToUInt16(param.Value));
                    FirePropertyChangedEvent("PitchManualConfirmValue");
                    break;
                // This case is the only writer of the pitch output command; the same holds for the
                // two wheel command cases.
                case ParameterId.pitch_output__command:
                    _pitchOutputCommandValue = (OutputCommand)(Convert.ToUInt16(param.Value));
                    FirePropertyChangedEvent("PitchOutputCommandValue");
                    break;
                // PID target flags arrive as Integer parameters but are reduced to bools here.
                case ParameterId.pitch_output__pid_target_reached:
                    _pitchPidTargetReachedValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("PitchPidTargetReachedValue");
                    break;
                case ParameterId.tine_output__manual_increase:
                    _tineManualIncreaseValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("TineManualIncreaseValue");
                    break;
                case ParameterId.tine_output__manual_decrease:
                    _tineManualDecreaseValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("TineManualDecreaseValue");
                    break;
                case ParameterId.tine_output__manual_speed:
                    _tineManualSpeedValue = param.GetDecimalValue();
                    FirePropertyChangedEvent("TineManualSpeedValue");
                    break;
                case ParameterId.tine_output__manual_confirm:
                    _tineManualConfirmValue = (ManualConfirmPosition)(Convert.ToUInt16(param.Value));
                    FirePropertyChangedEvent("TineManualConfirmValue");
                    break;
                case ParameterId.tine_output__pid_target_reached:
                    _tinePidTargetReachedValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("TinePidTargetReachedValue");
                    break;
                // Start phasing is written both here, from readings, and through its property, so
                // a later reading overwrites a value set through the property.
                case ParameterId.tine_output__start_phasing:
                    _tineStartPhasingValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("TineStartPhasingValue");
                    break;
                case ParameterId.left_wheel_output__manual_increase:
                    _leftWheelManualIncreaseValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("LeftWheelManualIncreaseValue");
                    break;
                case ParameterId.left_wheel_output__manual_decrease:
                    _leftWheelManualDecreaseValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("LeftWheelManualDecreaseValue");
                    break;
                case ParameterId.left_wheel_output__manual_speed:
                    _leftWheelManualSpeedValue = param.GetDecimalValue();
                    FirePropertyChangedEvent("LeftWheelManualSpeedValue");
                    break;
                case ParameterId.left_wheel_output__manual_confirm:
                    _leftWheelManualConfirmValue = (ManualConfirmPosition)(Convert.ToUInt16(param.Value));
                    FirePropertyChangedEvent("LeftWheelManualConfirmValue");
                    break;
                case ParameterId.left_wheel_output__command:
                    _leftWheelOutputCommandValue = (OutputCommand)(Convert.ToUInt16(param.Value));
                    FirePropertyChangedEvent("LeftWheelOutputCommandValue");
                    break;
                case ParameterId.left_wheel_output__pid_target_reached:
                    _leftWheelPidTargetReachedValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("LeftWheelPidTargetReachedValue");
                    break;
                case ParameterId.right_wheel_output__manual_increase:
                    _rightWheelManualIncreaseValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("RightWheelManualIncreaseValue");
                    break;
                case ParameterId.right_wheel_output__manual_decrease:
                    _rightWheelManualDecreaseValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("RightWheelManualDecreaseValue");
                    break;
                case ParameterId.right_wheel_output__manual_speed:
                    _rightWheelManualSpeedValue = param.GetDecimalValue();
                    FirePropertyChangedEvent("RightWheelManualSpeedValue");
                    break;
                case ParameterId.right_wheel_output__manual_confirm:
                    _rightWheelManualConfirmValue = (ManualConfirmPosition)(Convert.ToUInt16(param.Value));
                    FirePropertyChangedEvent("RightWheelManualConfirmValue");
                    break;
                case ParameterId.right_wheel_output__command:
                    _rightWheelOutputCommandValue = (OutputCommand)(Convert.ToUInt16(param.Value));
                    FirePropertyChangedEvent("RightWheelOutputCommandValue");
                    break;
                case ParameterId.right_wheel_output__pid_target_reached:
                    _rightWheelPidTargetReachedValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("RightWheelPidTargetReachedValue");
                    break;
                case ParameterId.latch_output__latch_manual_open:
                    _latchManualOpenValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("LatchManualOpenValue");
                    break;
                // Overwrites the initial 100 with the device's duty cycle.
                case ParameterId.latch_output__max_output_duty_cycle:
                    _latchDutyCycleValue = param.GetDecimalValue();
                    FirePropertyChangedEvent("LatchDutyCycleValue");
                    break;
                // Overwrites the initial Close with the reading's enum value.
                case ParameterId.latch_output__command:
                    _latchOutputCommandValue = (LatchOutputCommand)(Convert.ToUInt16(param.Value));
                    FirePropertyChangedEvent("LatchOutputCommandValue");
                    break;
                // The notification string must match the property name exactly, including the
                // capital T in VTConnectedValue. A different string would leave listeners that
                // watch the property without notice.
                case ParameterId.vt_connected:
                    _vtConnectedValue = Convert.ToBoolean(param.Value);
                    FirePropertyChangedEvent("VTConnectedValue");
                    break;
                // An id with no case throws ArgumentOutOfRangeException, without a message, out of
                // the ValueUpdated invocation to whatever raised it. The fields and notifications
                // stay untouched.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        #region Property Definitions
        
        /// <summary>
        /// This is the value of the DownPressureReverseOutput parameter.
        /// </summary>
        public bool DownPressureReverseOutputValue 
        {
            // Writable properties share one shape: the getter returns the field, and the setter
            // passes the field by ref, the new value and the owning parameter to Set, whose
            // behaviour lives in the base.
            get => _downPressureReverseOutputValue;
            set => Set(ref _downPressureReverseOutputValue, value, _downPressureReverseOutputParameter);
        }

        /// <summary>
        /// This is the value of the DownPressureManualControlPercent parameter.
        /// </summary>
        public decimal DownPressureManualControlPercentValue 
        {
            get => _downPressureManualControlPercentValue;
            set => Set(ref _downPressureManualControlPercentValue, value, _downPressureManualControlPercentParameter);
        }

        /// <summary>
        /// This is the value of the DownPressureManualConfirm parameter.
        /// </summary>
        public ManualConfirmPosition DownPressureManualConfirmValue 
        {
            get => _downPressureManualConfirmValue;
            // Confirm positions go through SetEnumAsByte instead of Set; this holds for all four
            // confirm properties.
            set => SetEnumAsByte(ref _downPressureManualConfirmValue, value, _downPressureManualConfirmParameter);
        }

        /// <summary>
        /// This is the value of the DownPressureOutputCommand parameter.
        /// </summary>
        public DownPressureOutputCommand DownPressureOutputCommandValue => _downPressureOutputCommandValue;

        /// <summary>
        /// This is the value of the DownPressureModelPosition parameter.
        /// </summary>
        public decimal DownPressureModelPositionValue => _downPressureModelPositionValue;

        /// <summary>
        /// This is the value of the PitchManualIncrease parameter.
        /// </summary>
        public bool PitchManualIncreaseValue 
        {
            get => _pitchManualIncreaseValue;
            set => Set(ref _pitchManualIncreaseValue, value, _pitchManualIncreaseParameter);
        }

        /// <summary>
        /// This is the value of the PitchManualDecrease parameter.
        /// </summary>
        public bool PitchManualDecreaseValue 
        {
            get => _pitchManualDecreaseValue;
            set => Set(ref _pitchManualDecreaseValue, value, _pitchManualDecreaseParameter);
        }

        /// <summary>
        /// This is the value of the PitchManualSpeed parameter.
        /// </summary>
        public decimal PitchManualSpeedValue 
        {
            get => _pitchManualSpeedValue;
            // The setter accepts any decimal; this class applies no range check before Set.
            set => Set(ref _pitchManualSpeedValue, value, _pitchManualSpeedParameter);
        }

        /// <summary>
        /// This is the value of the PitchManualConfirm parameter.
        /// </summary>
        public ManualConfirmPosition PitchManualConfirmValue 
        {
            get => _pitchManualConfirmValue;
            set => SetEnumAsByte(ref _pitchManualConfirmValue, value, _pitchManualConfirmParameter);
        }

        /// <summary>
        /// This is the value of the PitchOutputCommand parameter.
        /// </summary>
        public OutputCommand PitchOutputCommandValue => _pitchOutputCommandValue;

        /// <summary>
        /// This is the value of the PitchPidTargetReached parameter.
        /// </summary>
        public bool PitchPidTargetReachedValue => _pitchPidTargetReachedValue;

        /// <summary>
        /// This is the value of the TineManualIncrease parameter.
        /// </summary>
        public bool TineManualIncreaseValue 
        {
            get => _tineManualIncreaseValue;
            set => Set(ref _tineManualIncreaseValue, value, _tineManualIncreaseParameter);
        }

        /// <summary>
        /// This is the value of the TineManualDecrease parameter.
        /// </summary>
        public bool TineManualDecreaseValue 
        {
            get => _tineManualDecreaseValue;
            set => Set(ref _tineManualDecreaseValue, value, _tineManualDecreaseParameter);
        }

        /// <summary>
        /// This is the value of the TineManualSpeed parameter.
        /// </summary>
        public decimal TineManualSpeedValue 
        {
            get => _tineManualSpeedValue;
            set => Set(ref _tineManualSpeedValue, value, _tineManualSpeedParameter);
        }

        /// <summary>
        /// This is the value of the TineManualConfirm parameter.
        /// </summary>
        public ManualConfirmPosition TineManualConfirmValue 
        {
            get => _tineManualConfirmValue;
            set => SetEnumAsByte(ref _tineManualConfirmValue, value, _tineManualConfirmParameter);
        }

        /// <summary>
        /// This is the value of the TinePidTargetReached parameter.
        /// </summary>
        public bool TinePidTargetReachedValue => _tinePidTargetReachedValue;

        /// <summary>
        /// This is the value of the TineStartPhasing parameter.
        /// </summary>
        public bool TineStartPhasingValue 
        {
            get => _tineStartPhasingValue;
            // Writable, although incoming start-phasing readings also overwrite the same field.
            set => Set(ref _tineStartPhasingValue, value, _tineStartPhasingParameter);
        }

        /// <summary>
        /// This is the value of the LeftWheelManualIncrease parameter.
        /// </summary>
        public bool LeftWheelManualIncreaseValue 
        {
            get => _leftWheelManualIncreaseValue;
            set => Set(ref _leftWheelManualIncreaseValue, value, _leftWheelManualIncreaseParameter);
        }

        /// <summary>
        /// This is the value of the LeftWheelManualDecrease parameter.
        /// </summary>
        public bool LeftWheelManualDecreaseValue 
        {
            get => _leftWheelManualDecreaseValue;
            set => Set(ref _leftWheelManualDecreaseValue, value, _leftWheelManualDecreaseParameter);
        }

        /// <summary>
        /// This is the value of the LeftWheelManualSpeed parameter.
        /// </summary>
        public decimal LeftWheelManualSpeedValue 
        {
            get => _leftWheelManualSpeedValue;
            set => Set(ref _leftWheelManualSpeedValue, value, _leftWheelManualSpeedParameter);
        }

        /// <summary>
        /// This is the value of the LeftWheelManualConfirm parameter.
        /// </summary>
        public ManualConfirmPosition LeftWheelManualConfirmValue 
        {
            get => _leftWheelManualConfirmValue;
            set => SetEnumAsByte(ref _leftWheelManualConfirmValue, value, _leftWheelManualConfirmParameter);
        }

        /// <summary>
        /// This is the value of the LeftWheelOutputCommand parameter.
        /// </summary>
        public OutputCommand LeftWheelOutputCommandValue => _leftWheelOutputCommandValue;

        /// <summary>
        /// This is the value of the LeftWheelPidTargetReached parameter.
        /// </summary>
        public bool LeftWheelPidTargetReachedValue => _leftWheelPidTargetReachedValue;

        /// <summary>
        /// This is the value of the RightWheelManualIncrease parameter.
        /// </summary>
        public bool RightWheelManualIncreaseValue 
        {
            get => _rightWheelManualIncreaseValue;
            set => Set(ref _rightWheelManualIncreaseValue, value, _rightWheelManualIncreaseParameter);
        }

        /// <summary>
        /// This is the value of the RightWheelManualDecrease parameter.
        /// </summary>
        public bool RightWheelManualDecreaseValue 
        {
            get => _rightWheelManualDecreaseValue;
            set => Set(ref _rightWheelManualDecreaseValue, value, _rightWheelManualDecreaseParameter);
        }

        /// <summary>
        /// This is the value of the RightWheelManualSpeed parameter.
        /// </summary>
        public decimal RightWheelManualSpeedValue 
        {
            get => _rightWheelManualSpeedValue;
            set => Set(ref _rightWheelManualSpeedValue, value, _rightWheelManualSpeedParameter);
        }

        /// <summary>
        /// This is the value of the RightWheelManualConfirm parameter.
        /// </summary>
        public ManualConfirmPosition RightWheelManualConfirmValue 
        {
            get => _rightWheelManualConfirmValue;
            set => SetEnumAsByte(ref _rightWheelManualConfirmValue, value, _rightWheelManualConfirmParameter);
        }

        /// <summary>
        /// This is the value of the RightWheelOutputCommand parameter.
        /// </summary>
        public OutputCommand RightWheelOutputCommandValue => _rightWheelOutputCommandValue;

        /// <summary>
        /// This is the value of the RightWheelPidTargetReached parameter.
        /// </summary>
        public bool RightWheelPidTargetReachedValue => _rightWheelPidTargetReachedValue;

        /// <summary>
        /// This is the value of the LatchManualOpen parameter.
        /// </summary>
        public bool LatchManualOpenValue 
        {
            get => _latchManualOpenValue;
            set => Set(ref _latchManualOpenValue, value, _latchManualOpenParameter);
        }

        /// <summary>
        /// This is the value of the LatchDutyCycle parameter.
        /// </summary>
        public decimal LatchDutyCycleValue 
        {
            get => _latchDutyCycleValue;
            // Setting replaces the initial 100 through the same Set path as the other decimals.
            set => Set(ref _latchDutyCycleValue, value, _latchDutyCycleParameter);
        }

        /// <summary>
        /// This is the value of the LatchOutputCommand parameter.
        /// </summary>
        public LatchOutputCommand LatchOutputCommandValue => _latchOutputCommandValue;

        /// <summary>
        /// This is the value of the VTConnected parameter.
        /// </summary>
        public bool VTConnectedValue 
        {
            get => _vtConnectedValue;
            // VTConnectedValue is writable, unlike the output commands and PID flags, which only
            // readings change.
            set => Set(ref _vtConnectedValue, value, _vtConnectedParameter);
        }
        
        #endregion
    }
}
