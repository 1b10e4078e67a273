using System.Net;
using System.Net.Sockets;
using Common.Logging;
using Common.Tools;
using Common.Tools.Background;
using ControllerStandIn;
using RenviRio.Communication;
using RenviRio.Communication.Connection.Implementations;
using RenviRio.Communication.Wifi;
using RenviRio.Communication.Wifi.Adapter;
using RenviRio.Protocol;
using Xunit;

namespace RenviRio.Tests;

public class ControllerLinkTests : IDisposable
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);
    /// <summary>
    /// Port 0 lets the system pick a free port, which the tests read back from Port after Start.
    /// </summary>
    private readonly ControllerServer _standIn = new ControllerServer(0);
    private readonly TcpDeviceConnectionManager _manager;
    private readonly IDeviceConnection _connection;
    // 1008 is an id of the TormeVan controller (wheel speed PPR): 2 bytes, shown with one decimal.
    private readonly NumericParameter _parameter =
        new NumericParameter(new NumericParameterDescriptor(ParameterType.TYPE_01, 1008, "WheelSpeedPpr", false, 2) { Scale = 1 });

    public ControllerLinkTests()
    {
        // Started first so its Port is known when the connection info is built.
        _standIn.Start();
        var info = new TcpDeviceConnectionInfo { Address = "127.0.0.1", Port = _standIn.Port, Timeout = Wait };
        _manager = new TcpDeviceConnectionManager(new LogProvider(), new SocketFactory(), new List<TcpDeviceConnectionInfo> { info },
            new BackgroundThreadPollFactory(), false, 100);
        _connection = _manager.MainDeviceConnection;
    }

    public void Dispose()
    {
        _manager.Dispose();
        _standIn.Stop();
    }

    [Fact]
    public void StatusGoesToConnectedAndBackWhenTheStandInStopsAndAgainWhenItReturns()
    {
        WaitUntil(() => _connection.ConnectionStatus);
        Assert.Equal("ControllerStandIn", _connection.DeviceInformation.DeviceName);
        var changes = new BlockingQueue<bool>();
        _connection.ConnectionStatusChanged += (_, connected) => changes.Add(connected);

        _standIn.Stop();
        Assert.False(changes.Take());

        // A new server on the same port stands for the controller coming back; the manager must
        // reconnect on its own and report true.
        var again = new ControllerServer(_standIn.Port);
        again.Start();
        Assert.True(changes.Take());
        again.Stop();
    }

    [Fact]
    public void ParameterSetChangesTheStandInsValue()
    {
        WaitUntil(() => _connection.ConnectionStatus);
        // With Scale 1 (one decimal), 12.5 is sent as the raw integer 125, which as 2
        // little-endian bytes is {125, 0}.
        _parameter.SetValue(12.5m);
        var formatter = new ParameterSetFormatter();
        formatter.CreatePacket(_connection.Address);
        formatter.Add(_parameter);
        formatter.CompletePacket();

        Assert.True(_connection.Send(formatter.Packet));
        WaitUntil(() => _standIn.GetValue(1008).SequenceEqual(new byte[] { 125, 0 }));
    }

    [Fact]
    public void ReadResultFiresTheParametersChange()
    {
        // Raw 250 at one decimal reads back as 25.0, and it is set before the read is sent.
        _standIn.Execute("set 1008 250");
        var updates = new BlockingQueue<uint>();
        _parameter.ValueUpdated += (_, id) => updates.Add(id);
        // Attached before the read goes out, so the result cannot arrive unobserved.
        _connection.PacketReceived += (_, args) => ApplyReadResults(args.ReceivedPacket.Packet, _parameter);
        WaitUntil(() => _connection.ConnectionStatus);

        var formatter = new ParameterReadFormatter();
        formatter.Initialize(_connection.Address);
        formatter.Add(_parameter);
        formatter.CompletePacket();
        _connection.Send(formatter.Packet);

        Assert.Equal(1008u, updates.Take());
        Assert.Equal(25.0m, _parameter.GetDecimalValue());
    }

    [Fact]
    public void PacketWithBadCrcRaisesCrcPacketFailAndChangesNoValue()
    {
        // A device of its own that answers anything with a read result whose CRC is broken.
        var device = new TcpListener(IPAddress.Loopback, 0);
        device.Start();
        var result = new RenviRio.Protocol.Parameters.ParameterResultFormatter(PacketType.ParamRdResult);
        result.CreatePacket(0);
        result.Add(1008, ParameterResultCode.Success, new byte[] { 7, 0 });
        result.CompletePacket();
        var frame = result.Packet.Bytes;
        // Inverts the frame's last byte so the CRC check fails while the packet type stays
        // readable, which the assertion on failed.Take().Type relies on.
        frame[^1] ^= 0xFF;
        var info = new TcpDeviceConnectionInfo { Address = "127.0.0.1", Port = ((IPEndPoint)device.LocalEndpoint).Port, Timeout = Wait };
        // A bare DeviceConnection over the raw listener, without the manager.
        var connection = new DeviceConnection(new TcpSocketAdapter(), info, DeviceConnectionType.Wifi, LogManager.GetLogger<ControllerLinkTests>());
        var failed = new BlockingQueue<Packet>();
        connection.CrcPacketFail += (_, packet) => failed.Add(packet);
        connection.PacketReceived += (_, args) => ApplyReadResults(args.ReceivedPacket.Packet, _parameter);

        Assert.True(connection.Open());
        // Open has already dialled in, so the pending client is accepted here.
        using (var client = device.AcceptTcpClient())
        {
            client.GetStream().Write(frame);
            Assert.Equal(PacketType.ParamRdResult, failed.Take().Type);
        }

        connection.Close();
        device.Stop();
        // The broken frame carried 7 for id 1008; the value staying 0 shows it reached no
        // parameter.
        Assert.Equal(0m, _parameter.Value);
    }

    [Fact]
    public void NegativeScaledValueGoesOnTheWireAsTwosComplement()
    {
        var parameter = new NumericParameter(new NumericParameterDescriptor(ParameterType.Sint16, 1, "Angle", true, 2) { Scale = 1 });
        parameter.SetValue(-2.5m);

        // -2.5 at one decimal is raw -25, whose 16-bit two's complement 0xFFE7 goes little-endian
        // as {0xE7, 0xFF}.
        Assert.Equal(new byte[] { 0xE7, 0xFF }, parameter.GetBytes());
        Assert.True(parameter.SetPending);
        // {0xF6, 0xFF} is 0xFFF6, raw -10, which reads back as -1.0.
        parameter.Update(new byte[] { 0xF6, 0xFF });
        Assert.Equal(-1.0m, parameter.GetDecimalValue());
    }

    // What the apps' parsing engines do with a read result.
    private static void ApplyReadResults(Packet packet, ControllerParameter parameter)
    {
        var index = 0;
        foreach (var fragment in ParameterReadParser.GetParameterResults(packet, ref index))
        {
            // Fragments for other ids, or with any result code but Success, are skipped.
            if (fragment.ParameterId == parameter.Descriptor.Id && fragment.ResultCode == (byte)ParameterResultCode.Success)
                parameter.Update(fragment.Value);
        }
    }

    private static void WaitUntil(Func<bool> condition)
    {
        // Fails with a message after 5 seconds instead of hanging the run.
        Assert.True(SpinWait.SpinUntil(condition, Wait), "timed out");
    }

    private class BlockingQueue<T>
    {
        private readonly System.Collections.Concurrent.BlockingCollection<T> _items = new();

        public void Add(T item) => _items.Add(item);

        public T Take()
        {
            // The 5-second TryTake turns a missing event into a test failure rather than a hang.
            Assert.True(_items.TryTake(out var item, Wait), "timed out");
            return item;
        }
    }
}

/// <summary>
/// ILogProvider over Common.Logging's default loggers, used by the manager here and by FileService
/// in FileOperationsTests.
/// </summary>
internal class LogProvider : ILogProvider
{
    public ILog GetLogger<T>() => LogManager.GetLogger<T>();
}
