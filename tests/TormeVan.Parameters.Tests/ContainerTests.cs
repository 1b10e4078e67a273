/*
 * Integration tests that start a ControllerServer, load it with start values, and connect the
 * app's TCP connection manager to it on localhost. Each test builds on the same setup: one
 * MasterParameterContainer shared by a ParsingEngine and a SendingEngine over one connection.
 * Tests either set values in the server and wait for a container to show them, or call a container
 * method and poll the server until the bytes arrive. Polling stays off until a test has set its
 * values and handlers, so the first poll already sees them. Dispose tears the setup down in
 * reverse order.
 */
using System.ComponentModel;
using Common.Logging;
using Common.Tools;
using Common.Tools.Background;
using ControllerStandIn;
using RenviRio.Communication;
using RenviRio.Communication.Wifi;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core.Communication;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmObjects.Raw;
using TormeVan.Parameters.Cart;
using TormeVan.Parameters.Common;
using TormeVan.Parameters.ControllerFileCrc;
using TormeVan.Parameters.ControllerDateTime;
using TormeVan.Parameters.CurrentControllerFarmInfo;
using TormeVan.Parameters.EepromCrcData;
using TormeVan.Parameters.JoystickControl;
using TormeVan.Parameters.Logging;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineHours;
using TormeVan.Parameters.MachineSensorReading;
using TormeVan.Parameters.MachineStatus;
using TormeVan.Parameters.MasterdataFileCrc;
using TormeVan.Parameters.MasterMode;
using TormeVan.Parameters.MemoryControl;
using TormeVan.Parameters.Merlin;
using TormeVan.Parameters.SmartFilterResult;
using TormeVan.Parameters.StoredParameters;
using TormeVan.Parameters.UnloadWeightChange;
using TormeVan.Parameters.WifiSettings;
using Xunit;

namespace TormeVan.Parameters.Tests;

// The TormeVan containers against the controller stand-in (with its TormeVan start values),
// polled and applied by the app's own SendingEngine and ParsingEngine.
public class ContainerTests : IDisposable
{
    /// <summary>
    /// One ten-second limit serves as the TCP timeout, the connect wait and every wait in the
    /// tests.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
    /// <summary>
    /// The port is read back from _standIn.Port after Start, so the connection info always follows
    /// whatever port the server reports.
    /// </summary>
    private readonly ControllerServer _standIn = new ControllerServer(0);
    private readonly TcpDeviceConnectionManager _manager;
    private readonly IDeviceConnection _connection;
    private readonly MasterParameterContainer _master;
    private readonly SendingEngine _sending;

    public ContainerTests()
    {
        // Every line of the values file goes through Execute, the same entry the tests use for
        // their "set" commands, before Start. The values are therefore in place before any client
        // connects.
        foreach (var line in File.ReadLines("tormevan-values.txt"))
            _standIn.Execute(line);
        _standIn.Start();
        var info = new TcpDeviceConnectionInfo { Address = "127.0.0.1", Port = _standIn.Port, Timeout = Wait };
        _manager = new TcpDeviceConnectionManager(new LogProvider(), new SocketFactory(), new List<TcpDeviceConnectionInfo> { info },
            new BackgroundThreadPollFactory(), false, 100);
        // The main connection is the one both engines and the master container share.
        _connection = _manager.MainDeviceConnection;
        // InlineDevice lets container events fire directly on the calling thread, with no UI
        // thread involved.
        _master = new MasterParameterContainer(new InlineDevice(), _connection);
        new ParsingEngine(_connection, _master, new LogProvider());
        _sending = new SendingEngine(new LogProvider(), _connection, _master, new BackgroundThreadPollFactory());
        // The constructor fails, and the test never runs, if ConnectionStatus is not true within
        // Wait.
        Assert.True(SpinWait.SpinUntil(() => _connection.ConnectionStatus, Wait), "not connected");
    }

    public void Dispose()
    {
        // Polling stops first, then the connection manager is disposed, then the server stops.
        _sending.Polling = false;
        _manager.Dispose();
        _standIn.Stop();
    }

    [Fact]
    public void MasterContainerHandsOutEveryContainerMauiProgramAsksFor()
    {
        // The lookups of 002's MauiProgram, with the same types and ids.
        Assert.NotNull(_master.GetParameterContainer<IMachineSensorReadingParameter>(ContainerId.MachineSensorReading));
        // Each lookup pairs an interface type with a ContainerId. The test fails at the first pair
        // for which the master container returns null.
        Assert.NotNull(_master.GetParameterContainer<IMachineStatusParameter>(ContainerId.MachineStatus));
        Assert.NotNull(_master.GetParameterContainer<IMerlinWeightParameter>(ContainerId.MerlinWeight));
        Assert.NotNull(_master.GetParameterContainer<IMerlinSettingsParameter>(ContainerId.MerlinSettings));
        Assert.NotNull(_master.GetParameterContainer<IModeKeyParameter>(ContainerId.ModeKey));
        Assert.NotNull(_master.GetParameterContainer<IModeRefreshParameter>(ContainerId.ModeRefresh));
        Assert.NotNull(_master.GetParameterContainer<ISetControllerFarmInfo>(ContainerId.SetControllerFarmInfo));
        Assert.NotNull(_master.GetParameterContainer<IJoystickControlParameter>(ContainerId.Joystick));
        Assert.NotNull(_master.GetParameterContainer<IJoystickStatusesParameter>(ContainerId.JoystickStatus));
        Assert.NotNull(_master.GetParameterContainer<IUnloadDetectedParameter>(ContainerId.UnloadDetected));
        Assert.NotNull(_master.GetParameterContainer<IUnloadWeightChangeParameter>(ContainerId.UnloadWeightChange));
        Assert.NotNull(_master.GetParameterContainer<ISmartFilterResultParameter>(ContainerId.SmartFilterResult));
        Assert.NotNull(_master.GetParameterContainer<IMachineControlParameter>(ContainerId.MachineControl));
        Assert.NotNull(_master.GetParameterContainer<IWifiParameter>(ContainerId.Wifi));
        Assert.NotNull(_master.GetParameterContainer<ICartParameter>(ContainerId.Cart));
        Assert.NotNull(_master.GetParameterContainer<IMemoryControlParameter>(ContainerId.MemoryControl));
        Assert.NotNull(_master.GetParameterContainer<IEepromCrcDataParameter>(ContainerId.EepromCrcData));
        Assert.NotNull(_master.GetParameterContainer<IMachineHoursParameter>(ContainerId.MachineHours));
        Assert.NotNull(_master.GetParameterContainer<ILoggingParameter>(ContainerId.LoggingControl));
        // CurrentControllerFarmInfo is the only lookup here that goes through
        // GetExtendedParameterContainer.
        Assert.NotNull(_master.GetExtendedParameterContainer<ICurrentControllerFarmInfoParameter>(ContainerId.CurrentControllerFarmInfo));
        Assert.NotNull(_master.GetParameterContainer<IControllerFileCrcParameter>(ContainerId.ControllerFileCrc));
        Assert.NotNull(_master.GetParameterContainer<IControllerDateTimeParameter>(ContainerId.ControllerDateTime));
        Assert.NotNull(_master.GetParameterContainer<IStoredParameterControl>(ContainerId.StoredParameters));
    }

    [Fact]
    public void MerlinWeightContainerShowsTheWeightTypedIntoTheStandIn()
    {
        var weight = _master.GetParameterContainer<IMerlinWeightParameter>(ContainerId.MerlinWeight);
        var changed = new ManualResetEventSlim();
        // The handler is attached before polling starts, so the first update is not missed. Only
        // changes to CartWeight release the wait.
        weight.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(IMerlinWeightParameter.CartWeight)) changed.Set(); };
        // The cart weight is the first field of the Merlin weight, the EMA weight the one at byte 46; both in thousandths.
        _standIn.Execute("set MERLIN_WEIGHT@0 12345678");
        _standIn.Execute("set MERLIN_WEIGHT@46 2345678");

        _sending.Polling = true;

        Assert.True(changed.Wait(Wait), "no weight");
        // 12345678 thousandths is 12345.678, compared to three decimal places.
        Assert.Equal(12345.678, weight.CartWeight, 3);
        // The EMA weight may update on a later poll than CartWeight, so the test spins on it. The
        // tolerance is half a thousandth: 2345678 thousandths must read as 2345.678.
        Assert.True(SpinWait.SpinUntil(() => Math.Abs(weight.EmaWeight - 2345.678) < 0.0005, Wait), $"EMA weight {weight.EmaWeight}");
    }

    [Fact]
    public void AngleCalibrationSentThroughTheMachineControlContainerReachesTheStandIn()
    {
        var control = _master.GetParameterContainer<IMachineControlParameter>(ContainerId.MachineControl);
        // Single throws if the container does not hold exactly one MachineControlParameter. Its
        // descriptor id is the key the server stores values under.
        var id = (ushort)control.Parameters.OfType<MachineControlParameter>().Single().Descriptor.Id;
        var calibration = new AngleCalibrationData { Sensor = AngleSensor.Gate, StoredAngle = 900, MinAngle = 100, MaxAngle = 1800 };
        _sending.Polling = true;

        control.SendAngleCalibration(calibration);

        // GetValue can return null before anything arrives, and null?.Length == 8 is false, so the
        // loop keeps waiting. Bytes are compared only once an 8-byte value is present.
        Assert.True(SpinWait.SpinUntil(() => _standIn.GetValue(id)?.Length == 8, Wait), "not sent");
        // The server must hold exactly the struct's byte image of the calibration that was sent.
        Assert.Equal(calibration.StructureToByteArray(), _standIn.GetValue(id));
    }

    [Fact]
    public void FileFlagRaisedBeforeTheFirstStatusReadingReachesTheStandIn()
    {
        var crc = _master.GetParameterContainer<IControllerFileCrcParameter>(ContainerId.ControllerFileCrc);
        var id = (ushort)crc.Parameters.OfType<ControllerFileCrcParameter>().Single().Descriptor.Id;
        _sending.Polling = true;

        // A farm info push right after connecting, before the low-rate status poll has answered.
        crc.RaiseFlag(ControllerFileCrcParameterFlags.FarmInfo);

        // The list pattern matches only a value of exactly two bytes, 0x40 then 0x00. A missing
        // value or any other length keeps the spin going.
        Assert.True(SpinWait.SpinUntil(() => _standIn.GetValue(id) is [0x40, 0x00], Wait), "not sent");
    }

    [Fact]
    public void CurrentControllerFarmInfoContainerDecodesTheFarmInfoTheStandInReports()
    {
        var farmInfo = _master.GetExtendedParameterContainer<ICurrentControllerFarmInfoParameter>(ContainerId.CurrentControllerFarmInfo);
        var crop = new Crop { Id = Guid.NewGuid(), Name = "Wheat", Moisture = 14.5 };
        var field = new Field { Id = Guid.NewGuid(), Name = "North 40" };
        // Crop and Field are converted to their raw structs by explicit casts. The whole
        // RawActiveFarmInfo is then sent to the server as a 0x-prefixed hex string.
        var reported = new RawActiveFarmInfo { CartId = 7, Crop = (RawActiveCropInfo)crop, Field = (RawActiveFieldInfo)field };
        _standIn.Execute("set ACTIVE_FARM 0x" + Convert.ToHexString(reported.StructureToByteArray()));
        var updated = new ManualResetEventSlim();
        // The wait is released only once the decoded crop is named "Wheat". Updates carrying the
        // file's start values therefore cannot satisfy it.
        farmInfo.ActiveFarmUpdated += (_, _) => { if (farmInfo.ActiveCrop?.Name == "Wheat") updated.Set(); };

        _sending.Polling = true;

        Assert.True(updated.Wait(Wait), "no farm info");
        // CartGuid must equal the CartId of 7 packed into the raw struct.
        Assert.Equal(7u, farmInfo.CartGuid);
        Assert.Equal(crop.Id, farmInfo.ActiveCrop.Id);
        Assert.Equal(14.5, farmInfo.ActiveCrop.Moisture);
        Assert.Equal("North 40", farmInfo.ActiveField.Name);
    }

    /// <summary>
    /// Runs every UI-thread dispatch inline on the calling thread, so container events are raised
    /// on whatever thread parses the reply. Timers and opening URIs throw NotSupportedException.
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

    private class LogProvider : ILogProvider
    {
        /// <summary>
        /// Each call hands back the Common.Logging logger for T.
        /// </summary>
        public ILog GetLogger<T>() => LogManager.GetLogger<T>();
    }
}
