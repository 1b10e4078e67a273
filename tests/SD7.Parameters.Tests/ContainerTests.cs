using System.ComponentModel;
using Common.Logging;
using Common.Tools;
using Common.Tools.Background;
using ControllerStandIn;
using RenviRio.Communication;
using RenviRio.Communication.Wifi;
using RenviRio.Protocol;
using Velmezo.SD7.Parameters.Common;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.ManualControlParameters;
using Xunit;

namespace SD7.Parameters.Tests;

// The factory shares one parameter instance per id across all containers, so each test uses
// parameters of its own.
public class ContainerTests : IDisposable
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);
    private readonly ControllerServer _standIn = new ControllerServer(0);
    private readonly TcpDeviceConnectionManager _manager;
    private readonly IDeviceConnection _connection;
    private readonly MasterParameterContainer _master;

    public ContainerTests()
    {
        _standIn.Start();
        var info = new TcpDeviceConnectionInfo { Address = "127.0.0.1", Port = _standIn.Port, Timeout = Wait };
        _manager = new TcpDeviceConnectionManager(new LogProvider(), new SocketFactory(), new List<TcpDeviceConnectionInfo> { info },
            new BackgroundThreadPollFactory(), false, 100);
        _connection = _manager.MainDeviceConnection;
        _master = new MasterParameterContainer(new InlineDevice(), _connection);
        // What the app's engines do: send what a container has ready, apply read results.
        foreach (var container in _master.Containers)
            container.ParameterReadyToSend += (_, packet) => _connection.Send(packet);
        _connection.PacketReceived += (_, args) => ApplyReadResults(args.ReceivedPacket.Packet);
        Assert.True(SpinWait.SpinUntil(() => _connection.ConnectionStatus, Wait), "not connected");
    }

    public void Dispose()
    {
        _manager.Dispose();
        _standIn.Stop();
    }

    [Fact]
    public void MainContainerReportsTheStandInsValueAfterPolling()
    {
        var main = _master.GetParameterContainer<IMainParameter>(ContainerId.MainScreen);
        var changed = new ManualResetEventSlim();
        main.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(IMainParameter.PitchValue)) changed.Set(); };
        _standIn.Execute("set pitch_sensor__position -125");

        Poll(PollingPriority.Low);

        Assert.True(changed.Wait(Wait), "no change");
        Assert.Equal(-12.5m, main.PitchValue);
    }

    [Fact]
    public void SettingAManualControlParameterChangesTheStandInsValue()
    {
        var manual = _master.GetParameterContainer<IManualControlParameter>(ContainerId.ManualControl);

        manual.DownPressureManualControlPercentValue = 42.5m;

        Assert.True(SpinWait.SpinUntil(() => _standIn.Execute("show down_pressure_output__manual_control_percent").EndsWith("= 425"), Wait),
            _standIn.Execute("show down_pressure_output__manual_control_percent"));
    }

    [Fact]
    public void ErrorContainerRaisesTheChangeFaultsListenForWhenAnErrorParameterChanges()
    {
        var errors = _master.GetParameterContainer<IErrorParameter>(ContainerId.Error);
        var names = new List<string>();
        errors.PropertyChanged += (_, e) => names.Add(e.PropertyName);

        errors.Parameters.Single(p => p.Descriptor.Name == "TineSensorError").Update(new byte[] { 1 });

        Assert.Equal(new[] { nameof(IErrorParameter.TineSensorErrorValue) }, names);
        Assert.True(errors.TineSensorErrorValue);
    }

    [Theory]
    [InlineData("SD7", true)]
    [InlineData("SD7AB12CD34", false)]
    public void SerialNumberNotYetSetIsReported(string serial, bool reported)
    {
        var main = _master.GetParameterContainer<IMainParameter>(ContainerId.MainScreen);
        var raised = false;
        main.HarrowSerialHasNotBeenSet += (_, _) => raised = true;

        main.Parameters.OfType<StringParameter>().Single().Update(System.Text.Encoding.UTF8.GetBytes(serial + "\0\0"));

        Assert.Equal(reported, raised);
        Assert.Equal(serial, main.SerialNumberValue);
    }

    // What the app's sending engine does on a tick of this priority.
    private void Poll(PollingPriority priority)
    {
        var formatter = new ParameterReadFormatter();
        formatter.Initialize(_connection.Address);
        foreach (var container in _master.Containers.Where(c => c.PollingPriority == priority && c.RequestUpdate))
        foreach (var parameter in container.Parameters.Where(p => !p.SetPending))
            formatter.Add(parameter);
        formatter.CompletePacket();
        _connection.Send(formatter.Packet);
    }

    // What the app's parsing engine does with read and set results.
    private void ApplyReadResults(Packet packet)
    {
        var index = 0;
        foreach (var result in ParameterReadParser.GetParameterResults(packet, ref index))
        {
            var parameter = _master.Containers.SelectMany(c => c.Parameters).FirstOrDefault(p => p.Descriptor.Id == result.ParameterId);
            if (parameter == null)
                continue;
            if (packet.Type == PacketType.SetParamResult)
                parameter.SetPending = false;
            else if (result.ResultCode == (byte)ParameterResultCode.Success && !parameter.SetPending)
                parameter.Update(result.Value);
        }
    }

    private class InlineDevice : IFormsDevice
    {
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public void FireOnUiThread(Delegate del, object sender, EventArgs e) => EventsHelper.Fire(del, sender, e);
        public void FireOnUiThreadGeneric(Delegate del, object sender, object e) => EventsHelper.Fire(del, sender, e);
        public void BeginInvokeOnMainThread(Action action) => action();
        public bool IsIOS() => false;
        public bool IsAndroid() => false;
        public bool IsUWP() => false;
        public void OpenUri(Uri uri) => throw new NotSupportedException();
    }

    private class LogProvider : ILogProvider
    {
        public ILog GetLogger<T>() => LogManager.GetLogger<T>();
    }
}
