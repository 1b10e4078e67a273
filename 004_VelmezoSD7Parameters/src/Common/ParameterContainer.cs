/*
 * Base for parameter containers: it keeps the device, the connection, a polling priority and a
 * list of controller parameters. Its setters push a changed value into the backing parameter and
 * wrap that one parameter in a packet for the connection's address. They then raise
 * ParameterReadyToSend with that packet and post a property-changed notice to the main thread.
 * Each setter returns at once when the new value equals the stored one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using Common.Tools;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace Velmezo.SD7.Parameters.Common;

// ReSharper disable once UnusedMemberInSuper.Global - Used by other .csproj files
public class ParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, PollingPriority pollingPriority)
    : ObservableObject, IPollingParameterContainer
{
    private readonly IFormsDevice _device = device;
    private readonly IDeviceConnection _deviceConnection = deviceConnection;
    public PollingPriority PollingPriority { get; } = pollingPriority;
    public event EventHandler<Packet>? ParameterReadyToSend;
    public IList<ControllerParameter> Parameters { get; } = [];

    public virtual bool RequestUpdate { get; set; } = false;

    public ContainerId ContainerType { get; protected init; }

    protected void FirePropertyChangedEvent([CallerMemberName] string property = null!)
    {
        // The notice goes through the device's main-thread invoke, so bound UI receives it there,
        // possibly after the setter has returned.
        _device.BeginInvokeOnMainThread(() => { OnPropertyChanged(new PropertyChangedEventArgs(property)); });
    }

    protected void FireParameterReadyToSendEvent(ControllerParameter parameter)
    {
        // Without a connection there is no address for a packet, so no send event is raised; the
        // caller's property-changed notice still fires.
        if (_deviceConnection == null) return;
        // Each packet carries exactly one parameter: it is created with the address, the parameter
        // is added, and the packet is completed before subscribers get it.
        var builder = new ParameterSetFormatter();
        builder.CreatePacket(_deviceConnection.Address);
        builder.Add(parameter);
        builder.CompletePacket();
        ParameterReadyToSend.Fire(this, builder.Packet);
    }

    protected void Set(ref decimal field, decimal value, NumericParameter parameter, [CallerMemberName] string property = null!) // Setter for decimal backing variables
    {
        // Decimal equality ignores trailing zeros, so going from 1.0 to 1.00 counts as no change
        // and sends nothing.
        if (field == value) return;
        parameter.SetValue(value);
        field = value;
        FireParameterReadyToSendEvent(parameter);
        FirePropertyChangedEvent(property);
    }

    protected void SetEnumAsByte<T>(ref T field, T value, NumericParameter parameter,
        [CallerMemberName] string property = null!) where T : Enum
    {
        if (field.Equals(value)) return;
        // Convert.ToByte uses the enum's underlying value and throws OverflowException for a value
        // outside 0 to 255.
        parameter.SetValue(Convert.ToByte(value));
        field = value;
        FireParameterReadyToSendEvent(parameter);
        FirePropertyChangedEvent(property);
    }

    protected void Set(ref bool field, bool value, NumericParameter parameter, [CallerMemberName] string property = null!) // Setter for bool backing variables
    {
        if (field == value) return;
        // BitConverter.GetBytes(bool) yields a single byte, 1 for true and 0 for false.
        parameter.SetValue(BitConverter.GetBytes(value));
        field = value;
        FireParameterReadyToSendEvent(parameter);
        FirePropertyChangedEvent(property);
    }

    protected void Set(ref string field, string value, StringParameter parameter, [CallerMemberName] string property = null!) // Setter for string backing variables
    {
        if (field == value) return;
        // A NUL character is appended before UTF-8 encoding, so "ab" becomes the three bytes 0x61
        // 0x62 0x00.
        parameter.SetValue(Encoding.UTF8.GetBytes(value + '\0'));
        field = value;
        FireParameterReadyToSendEvent(parameter);
        FirePropertyChangedEvent(property);
    }
}
