using Common.Tools;
using Velmezo.SD7.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;
using System;
using System.Linq;

namespace Velmezo.SD7.Parameters.UserPresetParameters;

public class UserPresetParameterContainer : ParameterContainer, IUserPresetParameter
{
    private readonly NumericParameter _activePresetDownPressureValueParameter;
    private readonly NumericParameter _activePresetPitchValueParameter;
    private readonly NumericParameter _activePresetTineAngleValueParameter;
    private readonly StringParameter _activePresetNameValueParameter;
    private decimal _activePresetDownPressureValue;
    /// <summary>
    /// These initial values are only shown until the first update from the controller overwrites
    /// them.
    /// </summary>
    private decimal _activePresetPitchValue = -5;
    private decimal _activePresetTineAngleValue;
    private string _activePresetNameValue = "Preset 1";

 /// <summary>
/// Constructor for the UserPresetParameterContainer class.
/// This class manages user preset parameters such as down pressure, pitch, tine angle, and preset name.
/// It initializes the container with the provided device and device connection, polled at low priority.
/// </summary>
    public UserPresetParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection) : base(device, deviceConnection, PollingPriority.Low)
    {
        _activePresetDownPressureValueParameter = ParameterFactory.NumParam(ParameterType.Uint8,
            Common.ParameterId.active_preset__down_pressure, "ActivePresetDownPressure", 1, null);
        _activePresetPitchValueParameter = ParameterFactory.NumParam(ParameterType.Int8,
            Common.ParameterId.active_preset__pitch, "ActivePresetPitch", 1, null);
        _activePresetTineAngleValueParameter = ParameterFactory.NumParam(ParameterType.Uint8,
            Common.ParameterId.active_preset__tine_angle, "ActivePresetTineAngle", 1, null);
        _activePresetNameValueParameter = ParameterFactory.StringParam(
            Common.ParameterId.active_preset__preset_name, "ActivePresetName");

        Parameters.Add(_activePresetDownPressureValueParameter);
        Parameters.Add(_activePresetPitchValueParameter);
        Parameters.Add(_activePresetTineAngleValueParameter);
        Parameters.Add(_activePresetNameValueParameter);
        // Asks the base container to read every parameter from the controller, so the properties
        // are filled in without waiting for a user edit.
        RequestUpdate = true;

        ContainerType = ContainerId.UserPreset;

        // The handlers are attached after all parameters are in Parameters, because OfType only
        // sees parameters that are already in the collection.
        foreach (NumericParameter numericParameter in Parameters.OfType<NumericParameter>())
        {
            numericParameter.ValueUpdated += OnParameterOnValueUpdated;
        }

        foreach (StringParameter stringParameter in Parameters.OfType<StringParameter>())
        {
            stringParameter.ValueUpdated += OnStringParameterOnValueUpdated;
        }
    }

    private void OnParameterOnValueUpdated(object sender, uint u)
    {
        NumericParameter control = sender as NumericParameter;

        if (control == null)
        {
            return;
        }

        switch ((Common.ParameterId)control.Descriptor.Id)
        {
            case Common.ParameterId.active_preset__down_pressure:
                // The backing field is written directly and not through the setter, so a value
                // reported by the controller is never sent back to it.
                _activePresetDownPressureValue = control.GetDecimalValue();
                FirePropertyChangedEvent(nameof(ActivePresetDownPressureValue));
                break;
            case Common.ParameterId.active_preset__pitch:
                _activePresetPitchValue = control.GetDecimalValue();
                FirePropertyChangedEvent(nameof(ActivePresetPitchValue));
                break;
            case Common.ParameterId.active_preset__tine_angle:
                _activePresetTineAngleValue = control.GetDecimalValue();
                FirePropertyChangedEvent(nameof(ActivePresetTineAngleValue));
                break;
            default:
                // Only the three numeric parameters registered in the constructor subscribe to
                // this handler, so any other id means a parameter was added to Parameters without
                // a matching case here.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void OnStringParameterOnValueUpdated(object sender, uint u)
    {
        StringParameter control = sender as StringParameter;

        if (control is null)
        {
            return;
        }

        // An update from the controller clears the pending flag, so an edit sent through the
        // setter counts as finished once the controller reports a value back.
        control.SetPending = false;

        // The controller sends the name as a fixed-size buffer, so anything from the first NUL
        // onward is padding and is cut off. With no NUL the whole string is kept.
        int idx = control.GetValueString().IndexOf('\0');
        // 119 is compared as a raw number here, where the numeric handler matches on ParameterId
        // names; it must stay equal to the id of active_preset__preset_name or every name update
        // throws.
        if (control.Descriptor.Id == 119u)
        {
            string value = control.GetValueString();
            _activePresetNameValue = idx >= 0 ? value.Remove(idx) : value;
            FirePropertyChangedEvent(nameof(ActivePresetNameValue));
            return;
        }
        
        throw new ArgumentOutOfRangeException();
    }

    /// <summary>
    /// Gets or sets the value of the active preset down pressure.
    /// </summary>
    /// <value>
    /// The value of the active preset down pressure.
    /// </value>
    public decimal ActivePresetDownPressureValue
    {
        get { return _activePresetDownPressureValue; }
        // Set goes through the parameter as well as the field, so an edit made here is sent to the
        // controller and is not only a local change.
        set { Set(ref _activePresetDownPressureValue, value, _activePresetDownPressureValueParameter, nameof(ActivePresetDownPressureValue)); }
    }
    
    /// <summary>
    /// Gets or sets the value of the active preset pitch.
    /// </summary>
    /// <value>The value of the active preset pitch.</value>
    public decimal ActivePresetPitchValue
    {
        get { return _activePresetPitchValue; }
        set
        {
            Set(ref _activePresetPitchValue, value, _activePresetPitchValueParameter, nameof(ActivePresetPitchValue));
        }
    }
    
    /// <summary>
    /// Gets or sets the value of the active preset tine angle.
    /// </summary>
    /// <value>The active preset tine angle.</value>
    public decimal ActivePresetTineAngleValue
    {
        get { return _activePresetTineAngleValue; }
        set
        { Set(ref _activePresetTineAngleValue, value, _activePresetTineAngleValueParameter, nameof(ActivePresetTineAngleValue));
        }
    }
    
    /// <summary>
    /// Gets or sets the value of the active preset name.
    /// </summary>
    /// <value>
    /// The value of the active preset name.
    /// </value>
    public string ActivePresetNameValue
    {
        get { return _activePresetNameValue; }
        set
        {
            Set(ref _activePresetNameValue, value, _activePresetNameValueParameter, nameof(ActivePresetNameValue));
        }
    }
}
