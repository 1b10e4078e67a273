/*
 * Holds the cart name and cart serial number string parameters for one controller connection,
 * under the Cart container id with Low polling priority. The constructor copies each parameter's
 * current text into cached fields, adds both parameters to Parameters and subscribes to their
 * ValueUpdated events. Those handlers refresh the cached text, and PropertyChanged is raised only
 * when the text actually changes. SaveCartSerialNumber writes a new serial number into its
 * parameter and raises the ready-to-send event. The serial number's pending flag is cleared when a
 * value comes back from the controller or when an update is requested.
 */
using System.Text;
using Common.Tools;
using TormeVan.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Parameters.Cart;

public interface ICartParameter : IPollingParameterContainer
{
    public string CartName { get; }
    public string CartSerialNumber { get; }
    public void SaveCartSerialNumber(string value);
}

public class CartParameterContainer : ParameterContainer, ICartParameter
{
    private readonly StringParameter _cartSerialNumberParameter;
    private readonly StringParameter _cartNameParameter;

    private string _cartName;
    private string _cartSerialNumber;
    private bool _requestUpdate;

    public CartParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, StringParameter cartNameParameter, StringParameter cartSerialNumberParameter) : base(device, deviceConnection, PollingPriority.Low)
    {
        _cartSerialNumberParameter = cartSerialNumberParameter;
        _cartNameParameter = cartNameParameter;
        _cartName = TextOf(cartNameParameter);
        _cartSerialNumber = TextOf(cartSerialNumberParameter);

        Parameters.Add(_cartSerialNumberParameter);
        Parameters.Add(_cartNameParameter);
        
        ContainerType = ContainerId.Cart;
        // This goes through the overriding setter below, so both parameters' SetPending flags are
        // cleared before the first poll.
        RequestUpdate = true;

        // Subscriptions are made after the initial TextOf reads, so building the container raises
        // no PropertyChanged for the starting values.
        _cartNameParameter.ValueUpdated += CartNameParameterOnValueUpdated;
        _cartSerialNumberParameter.ValueUpdated += CartSerialNumberParameterOnValueUpdated;
    }

    private void CartNameParameterOnValueUpdated(object sender, uint e)
    {
        if (sender is not StringParameter param) return;
        CartName = TextOf(param);
    }

    private void CartSerialNumberParameterOnValueUpdated(object sender, uint e)
    {
        if (sender is not StringParameter param) return;
        CartSerialNumber = TextOf(param);
        // Only the serial number's pending flag is cleared on an incoming value; the name's flag
        // is cleared only when RequestUpdate is set to true.
        _cartSerialNumberParameter.SetPending = false;
    }

    public override bool RequestUpdate
    {
        get => _requestUpdate;
        set
        {
            // Setting false just stores the flag and leaves both pending flags untouched.
            if (value)
            {
                _cartNameParameter.SetPending = false;
                _cartSerialNumberParameter.SetPending = false;
            }
            _requestUpdate = value;
        }
    }

    public string CartName
    {
        get => _cartName;
        set
        {
            // String equality, so reading the same text again raises no PropertyChanged.
            if (_cartName == value) return;
            _cartName = value;
            FirePropertyChangedEvent(nameof(CartName));
        }
    }

    public string CartSerialNumber
    {
        get => _cartSerialNumber;
        set
        {
            if (_cartSerialNumber == value) return;
            _cartSerialNumber = value;
            FirePropertyChangedEvent(nameof(CartSerialNumber));
        }
    }

    public void SaveCartSerialNumber(string value)
    {
        // Compares against the parameter's text, not the cached field: if the parameter already
        // holds "ABC", saving "ABC" sends nothing.
        if (value != TextOf(_cartSerialNumberParameter))
        {
            // Assigns the field directly, so no PropertyChanged is raised for a save.
            _cartSerialNumber = value;
            // The appended terminator makes "ABC" four bytes: 0x41 0x42 0x43 0x00.
            _cartSerialNumberParameter.SetValue(Encoding.UTF8.GetBytes($"{value}\0"));
            FireParameterReadyToSendEvent(_cartSerialNumberParameter);   
        }
    }
}
