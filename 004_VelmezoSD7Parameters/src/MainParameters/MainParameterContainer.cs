/*
 * Mirrors a set of device parameters for the user-input container. The constructor builds twelve
 * numeric parameters and one string parameter, adds them to Parameters, then hooks each one's
 * ValueUpdated event by type. Updates arriving from the device pass through two handlers that
 * convert the raw value into a typed field and raise a property-changed notification under the
 * matching property name. Writable properties send changes back through the base Set helpers
 * together with their parameter object; the other getters are read-only views of the last received
 * value. The string handler also checks the serial number's format and raises
 * HarrowSerialHasNotBeenSet when it does not match.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Common.Tools;
using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.Parameters.Common;
using Velmezo.SD7.Parameters.Enums;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace Velmezo.SD7.Parameters.MainParameters;

public class MainParameterContainer : ParameterContainer, IMainParameter
{
    private readonly NumericParameter _downPressureValueParameter;
    private readonly NumericParameter _pitchValueParameter;
    private readonly NumericParameter _tineAngleValueParameter;
    private readonly NumericParameter _tineOutputCommandParameter;
    private readonly NumericParameter _steeringValueParameter;
    private readonly NumericParameter _targetFoldStateParameter;
    private readonly NumericParameter _currentFoldStateParameter;
    private readonly NumericParameter _steeringModeEnabledParameter;
    private readonly NumericParameter _maxSteerRangeParameter;
    private readonly NumericParameter _inverseSteeringParameter;
    private readonly NumericParameter _presetStepSizeParameter;
    
    private readonly NumericParameter _resetTimersParameter;
    private readonly StringParameter _serialNumberParameter;
    
    private decimal _downPressureValue;
    private decimal _pitchValue = -5; //Set to -5 as the pitch is guaranteed to always be snapped to at least -5º when cold/warming up (get polled first).
    private decimal _tineAngleValue;
    private OutputCommand _tineOutputCommandValue;
    private decimal _steeringValue;
    /// <summary>
    /// Both fold states read Unknown until the device first reports them.
    /// </summary>
    private FoldState _targetFoldState = FoldState.Unknown;
    private FoldState _currentFoldState = FoldState.Unknown;
    private bool _steeringModeEnabled;
    /// <summary>
    /// These defaults are what the getters return before the first update for each parameter
    /// arrives.
    /// </summary>
    private decimal _maxSteerRangeValue = 20;
    private bool _inverseSteeringValue = true;
    private decimal _presetStepSizeValue = 1.0m;
    private bool _resetTimersValue;
    /// <summary>
    /// Placeholder serial shown until the device reports one; the format check runs only on
    /// received values, so this default never raises the event.
    /// </summary>
    private string _serialNumberValue = "SD7";
    
    /// <summary>
    /// Raised on every serial number update whose text fails the format check, not just the first.
    /// </summary>
    public event EventHandler<EventArgs>? HarrowSerialHasNotBeenSet;

    public MainParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection) : base(device, deviceConnection, PollingPriority.Low)
    {
        _downPressureValueParameter = ParameterFactory.NumParam(ParameterType.I16, ParameterId.down_pressure_output__down_pressure_output, "DownPressure", 1);
        _pitchValueParameter        = ParameterFactory.NumParam(ParameterType.I16, ParameterId.pitch_sensor__position, "Pitch", 1);
        _tineAngleValueParameter    = ParameterFactory.NumParam(ParameterType.I16, ParameterId.tine_sensor__position, "Tine", 1);
        _tineOutputCommandParameter = ParameterFactory.NumParam(ParameterType.U8, ParameterId.tine_output__command, "TineOutputCommand", 0);
        _steeringValueParameter     = ParameterFactory.NumParam(ParameterType.I16, ParameterId.steering_control__relative_steering_target, "Steer", 1);
        _targetFoldStateParameter   = ParameterFactory.NumParam(ParameterType.U8, ParameterId.target_fold_state, "TargetFoldState", 0);
        _currentFoldStateParameter  = ParameterFactory.NumParam(ParameterType.U8, ParameterId.current_fold_state, "CurrentFoldState", 0);
        _steeringModeEnabledParameter = ParameterFactory.NumParam(ParameterType.Bool, ParameterId.steering_mode, "SteeringMode", 0);
        _maxSteerRangeParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.steering_control__max_steer_range, "MaxSteerRange", 1);
        _inverseSteeringParameter = ParameterFactory.NumParam(ParameterType.Bool, ParameterId.steering_control__inverse_steering_enabled, "InverseSteeringEnabled", 0);
        _presetStepSizeParameter = ParameterFactory.NumParam(ParameterType.Float, ParameterId.preset_step_size, "PresetStepSize", 1);
        _resetTimersParameter = ParameterFactory.NumParam(ParameterType.Bool, ParameterId.reset_timers, "ResetTimers", 0);
        _serialNumberParameter = ParameterFactory.StringParam(ParameterId.serial_number, "SerialNumber");
        
        // Populate Parameter Lists
        Parameters.Add(_downPressureValueParameter);
        Parameters.Add(_pitchValueParameter);
        Parameters.Add(_tineAngleValueParameter);
        Parameters.Add(_tineOutputCommandParameter);
        Parameters.Add(_steeringValueParameter);
        Parameters.Add(_targetFoldStateParameter);
        Parameters.Add(_currentFoldStateParameter);
        Parameters.Add(_steeringModeEnabledParameter);
        Parameters.Add(_maxSteerRangeParameter);
        Parameters.Add(_inverseSteeringParameter);
        Parameters.Add(_presetStepSizeParameter);
        Parameters.Add(_resetTimersParameter);
        Parameters.Add(_serialNumberParameter);
        
        RequestUpdate = true;
        ContainerType = ContainerId.UserInput;
        
        // Subscription happens after all parameters are added, so a parameter added later in the
        // constructor would not get a handler unless it is moved above these loops.
        foreach (var min in Parameters.OfType<NumericParameter>())
        {
            min.ValueUpdated += OnParameterOnValueUpdated;
        }
        
        // String parameters get a separate handler because their value is read as text rather than
        // converted to a number.
        foreach (var str in Parameters.OfType<StringParameter>())
        {
            str.ValueUpdated += OnStringParameterOnValueUpdated;
        }
    }
    
    private void OnParameterOnValueUpdated(object? sender, uint u)
    {
        if (!(sender is NumericParameter parameter))
            return;
        
        // The id is cast to ParameterId so the cases can use enum members directly; every numeric
        // parameter subscribed above must have a case here or the default throws.
        switch ((ParameterId) parameter.Descriptor.Id)
        {
            case ParameterId.down_pressure_output__down_pressure_output:
                _downPressureValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(DownPressureValue));
                break;
            case ParameterId.pitch_sensor__position:
                _pitchValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PitchValue));
                break;
            case ParameterId.tine_sensor__position:
                _tineAngleValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(TineAngleValue));
                break;
            case ParameterId.tine_output__command:
                // The raw value is narrowed to 16 bits and then cast to the enum, so a number that
                // no OutputCommand member defines still yields an enum value holding that number.
                _tineOutputCommandValue = (OutputCommand) Convert.ToUInt16(parameter.Value);
                FirePropertyChangedEvent(nameof(TineOutputCommandValue));
                break;
            case ParameterId.steering_control__relative_steering_target:
                _steeringValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(SteeringValue));
                break;
            case ParameterId.target_fold_state:
                // Fold states are sent as single signed bytes: 0xFF is Unknown (-1).
                _targetFoldState = (FoldState)(sbyte) Convert.ToByte(parameter.Value);
                FirePropertyChangedEvent(nameof(TargetFoldState));
                break;
            case ParameterId.current_fold_state:
                // Same signed-byte reading as the target fold state.
                _currentFoldState = (FoldState)(sbyte)Convert.ToByte(parameter.Value);
                FirePropertyChangedEvent(nameof(CurrentFoldState));
                break;
            case ParameterId.steering_mode:
                _steeringModeEnabled = Convert.ToBoolean(parameter.Value);
                FirePropertyChangedEvent(nameof(SteeringModeEnabled));
                break;
            case ParameterId.steering_control__max_steer_range:
                // MinSteerRangeValue is derived from this value, so both properties must be
                // notified; for example a reported 20 makes the minimum -20.
                _maxSteerRangeValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(MaxSteerRangeValue));
                FirePropertyChangedEvent(nameof(MinSteerRangeValue));
                break;
            case ParameterId.steering_control__inverse_steering_enabled:
                _inverseSteeringValue = Convert.ToBoolean(parameter.Value);
                FirePropertyChangedEvent(nameof(InverseSteeringValue));
                break;
            case ParameterId.preset_step_size:
                _presetStepSizeValue = parameter.GetDecimalValue();
                FirePropertyChangedEvent(nameof(PresetStepSizeValue));
                break;
            case ParameterId.reset_timers:
                _resetTimersValue = Convert.ToBoolean(parameter.Value);
                FirePropertyChangedEvent(nameof(ResetTimersValue));
                break;
            default:
                // Reached only if a numeric parameter is subscribed without a matching case above.
                throw new ArgumentOutOfRangeException();
        }
    }
    private void OnStringParameterOnValueUpdated(object? sender, uint u)
    {
        if (!(sender is StringParameter parameter))
            return;
        
        // Clears the parameter's pending flag before the received text is read.
        parameter.SetPending = false;
        
        // Everything from the first null character on is dropped below; for example
        // "SD7AB12CD34\0\0" becomes "SD7AB12CD34".
        int indexOfNull = parameter.GetValueString().IndexOf('\0');
        switch (parameter.Descriptor.Id)
        {
            case (uint) ParameterId.serial_number:
                _serialNumberValue = parameter.GetValueString().Remove(indexOfNull);
                FirePropertyChangedEvent(nameof(SerialNumberValue));
                // The pattern accepts "SD7" with S and D in either case followed by exactly eight
                // letters or digits, so "sd7AB12CD34" passes while "SD7" alone or a nine-character
                // suffix raises the event.
                if (!Regex.IsMatch(_serialNumberValue, @"^[Ss][Dd][7][a-zA-Z0-9]{8}$")) // The appearance of this serial number indicates that it has not been set.
                    HarrowSerialHasNotBeenSet?.Invoke(this, EventArgs.Empty);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
    
    /// <summary>
    /// The next four values come only from device updates and have no setter.
    /// </summary>
    public decimal DownPressureValue => _downPressureValue;

    public decimal PitchValue => _pitchValue;

    public decimal TineAngleValue => _tineAngleValue;

    public OutputCommand TineOutputCommandValue => _tineOutputCommandValue;

    public decimal SteeringValue
    {
        get => _steeringValue;
        // Writes go through the base Set with the matching parameter object; the getter returns
        // the field that the update handler last filled.
        set => Set(ref _steeringValue, value, _steeringValueParameter);
    }

    public FoldState TargetFoldState
    {
        get => _targetFoldState;
        // Fold states travel as single bytes, which is why this setter uses the byte-based helper
        // instead of Set.
        set => SetEnumAsByte(ref _targetFoldState, value, _targetFoldStateParameter);
    }

    /// <summary>
    /// Read-only: the current fold state changes only when the device reports it, while
    /// TargetFoldState is the writable request.
    /// </summary>
    public FoldState CurrentFoldState
    {
        get => _currentFoldState;
    }

    public bool SteeringModeEnabled
    {
        get => _steeringModeEnabled;
        set => Set(ref _steeringModeEnabled, value, _steeringModeEnabledParameter);
    }
    
    public decimal MaxSteerRangeValue
    {
        get => _maxSteerRangeValue;
        set
        {
            Set(ref _maxSteerRangeValue, value, _maxSteerRangeParameter);
            // The minimum is derived from the maximum, so it is notified after every write,
            // whether or not Set changed the stored value.
            FirePropertyChangedEvent(nameof(MinSteerRangeValue));
        }
    }
    
    /// <summary>
    /// Mirrors the maximum around zero: a maximum of 15.5 gives -15.5, and a negative maximum gives
    /// a positive minimum.
    /// </summary>
    public decimal MinSteerRangeValue => MaxSteerRangeValue * -1.0m;

    public bool InverseSteeringValue
    {
        get => _inverseSteeringValue;
        set => Set(ref _inverseSteeringValue, value, _inverseSteeringParameter);
    }

    public decimal PresetStepSizeValue
    {
        get => _presetStepSizeValue;
        set => Set(ref _presetStepSizeValue, value, _presetStepSizeParameter);
    }

    public bool ResetTimersValue
    {
        get => _resetTimersValue;
        set => Set(ref _resetTimersValue, value, _resetTimersParameter);
    }
    
    public string SerialNumberValue
    {
        get => _serialNumberValue;
        // Writing sends the given text unchanged; the null trimming and format check apply only to
        // values received from the device.
        set => Set(ref _serialNumberValue, value, _serialNumberParameter);
    }
}
