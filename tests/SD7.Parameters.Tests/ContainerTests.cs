/*
 * Tests the parameter containers against a local ControllerServer over TCP. The constructor starts
 * the server, connects a TcpDeviceConnectionManager to it, builds a MasterParameterContainer over
 * that connection, and wires a parsing engine and a sending engine through a small service
 * provider. Each test takes a container by ContainerId and changes a value on one side: on the
 * server with Execute text commands, or on the container. It then turns polling on and waits, with
 * a timeout, for the other side to follow. Dispose stops polling before it tears down the
 * connection and the server.
 */
using System.ComponentModel;
using Common.Logging;
using Common.Tools;
using Common.Tools.Background;
using ControllerStandIn;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using RenviRio.Communication;
using RenviRio.Communication.Wifi;
using RenviRio.Protocol;
using Velmezo.SD7.App.Maui;
using Velmezo.SD7.Parameters.Common;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.ManualControlParameters;
using Velmezo.SD7.Parameters.RestrictedParameters;
using Velmezo.SD7.Parameters.UserPresetParameters;
using Xunit;

namespace SD7.Parameters.Tests;

// The factory shares one parameter instance per id across all containers, so each test uses
// parameters of its own.
public class ContainerTests : IDisposable
{
    /// <summary>
    /// Bounds the TCP connection timeout, the constructor's connect wait and every wait for a
    /// change in the tests.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);
    /// <summary>
    /// Constructed with 0; the connection info uses the Port the server reports after Start rather
    /// than a fixed number.
    /// </summary>
    private readonly ControllerServer _standIn = new ControllerServer(0);
    private readonly TcpDeviceConnectionManager _manager;
    private readonly IDeviceConnection _connection;
    private readonly MasterParameterContainer _master;
    private readonly SendingEngine _sending;

    public ContainerTests()
    {
        // Start must come before Port is read for the connection info on the next line.
        _standIn.Start();
        var info = new TcpDeviceConnectionInfo { Address = "127.0.0.1", Port = _standIn.Port, Timeout = Wait };
        // Only one connection info is passed, so MainDeviceConnection is the connection to this
        // server.
        _manager = new TcpDeviceConnectionManager(new LogProvider(), new SocketFactory(), new List<TcpDeviceConnectionInfo> { info },
            new BackgroundThreadPollFactory(), false, 100);
        _connection = _manager.MainDeviceConnection;
        // InlineDevice runs the container's UI dispatches synchronously on the calling thread, so
        // events fire before the call that caused them returns.
        _master = new MasterParameterContainer(new InlineDevice(), _connection);
        // The app's engines: polling sends reads and what a container has ready; replies are applied.
        var services = new ServiceCollection().AddSingleton(_connection).AddSingleton(_master)
            .AddSingleton<IBackgroundPollFactory>(new BackgroundThreadPollFactory()).BuildServiceProvider();
        // Only constructed; no field keeps this instance and nothing later in the tests calls it.
        new ParsingEngine(services, NullLogger<ParsingEngine>.Instance);
        _sending = new SendingEngine(services, NullLogger<SendingEngine>.Instance);
        // Fails the test during construction unless the connection reports connected within Wait,
        // so every test body starts connected.
        Assert.True(SpinWait.SpinUntil(() => _connection.ConnectionStatus, Wait), "not connected");
    }

    public void Dispose()
    {
        // Polling is switched off first so the sending engine stops issuing requests before the
        // connection is disposed and the server stops.
        _sending.Polling = false;
        _manager.Dispose();
        _standIn.Stop();
    }

    [Fact]
    public void MainContainerReportsTheStandInsValueAfterPolling()
    {
        var main = _master.GetParameterContainer<IMainParameter>(ContainerId.MainScreen);
        var changed = new ManualResetEventSlim();
        // Filtering on PitchValue keeps changes to other properties from releasing the wait early.
        main.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(IMainParameter.PitchValue)) changed.Set(); };
        // The server holds tenths: raw -125 / 10 is the -12.5 asserted below.
        _standIn.Execute("set pitch_sensor__position -125");

        _sending.Polling = true;

        Assert.True(changed.Wait(Wait), "no change");
        // Read after the event fired, so this is the polled value and not a default.
        Assert.Equal(-12.5m, main.PitchValue);
    }

    [Fact]
    public void UserPresetContainerReportsANegativePitchFromTheStandIn()
    {
        var preset = _master.GetParameterContainer<IUserPresetParameter>(ContainerId.UserPreset);
        // Pitch runs -5..5 in tenths; -3.0 is raw -30.
        _standIn.Execute("set active_preset__pitch -30");

        _sending.Polling = true;

        // No event is hooked here, so SpinUntil keeps re-reading the property; on failure the
        // message shows the last value read.
        Assert.True(SpinWait.SpinUntil(() => preset.ActivePresetPitchValue == -3m, Wait), $"still {preset.ActivePresetPitchValue}");
    }

    [Fact]
    public void SettingAManualControlParameterChangesTheStandInsValue()
    {
        var manual = _master.GetParameterContainer<IManualControlParameter>(ContainerId.ManualControl);
        _sending.Polling = true;

        // Polling is already on, so the sending engine sends the new value; 42.5 reaches the
        // server as raw 425 (42.5 × 10).
        manual.DownPressureManualControlPercentValue = 42.5m;

        // The message repeats the show command so a failure prints the server's current value.
        Assert.True(SpinWait.SpinUntil(() => _standIn.Execute("show down_pressure_output__manual_control_percent").EndsWith("= 425"), Wait),
            _standIn.Execute("show down_pressure_output__manual_control_percent"));
    }

    [Fact]
    public void RestrictedContainerFollowsEachVtTimeoutTheStandInReports()
    {
        var restricted = _master.GetParameterContainer<IRestrictedParameter>(ContainerId.Restricted);
        // As the restricted parameters page does when it appears.
        restricted.RequestUpdate = true;
        _standIn.Execute("set vt_timeout 5000");
        _sending.Polling = true;
        // The raw value 5000 reads as 5.000, so this value is in thousandths.
        Assert.True(SpinWait.SpinUntil(() => restricted.VtTimeoutValue == 5.000m, Wait), "no first value");

        // A second change proves the container keeps following the server after its first read,
        // not just on the first poll.
        _standIn.Execute("set vt_timeout 7000");

        Assert.True(SpinWait.SpinUntil(() => restricted.VtTimeoutValue == 7.000m, Wait), $"still {restricted.VtTimeoutValue}");
    }

    [Fact]
    public void ErrorContainerRaisesTheChangeFaultsListenForWhenAnErrorParameterChanges()
    {
        var errors = _master.GetParameterContainer<IErrorParameter>(ContainerId.Error);
        var names = new List<string>();
        errors.PropertyChanged += (_, e) => names.Add(e.PropertyName);

        // Feeds one byte of 1 straight into the parameter, with no server round trip; Single
        // throws if the name is missing or repeated.
        errors.Parameters.Single(p => p.Descriptor.Name == "TineSensorError").Update(new byte[] { 1 });

        // Because events fire inline, the list is complete once Update returns and must hold
        // exactly this one name.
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

        // The value is padded with two NUL bytes; the assert on SerialNumberValue shows they are
        // dropped. Only the bare "SD7" raises HarrowSerialHasNotBeenSet.
        main.Parameters.OfType<StringParameter>().Single().Update(System.Text.Encoding.UTF8.GetBytes(serial + "\0\0"));

        Assert.Equal(reported, raised);
        Assert.Equal(serial, main.SerialNumberValue);
    }

    /// <summary>
    /// StartTimer and OpenUri throw NotSupportedException, so any test path that reaches them fails
    /// at once.
    /// </summary>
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

    /// <summary>
    /// Hands the connection manager Common.Logging's loggers from LogManager.
    /// </summary>
    private class LogProvider : ILogProvider
    {
        public ILog GetLogger<T>() => LogManager.GetLogger<T>();
    }
}
