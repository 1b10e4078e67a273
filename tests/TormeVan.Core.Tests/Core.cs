using System.Reflection;
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using Common.Tools.Background;
using ControllerStandIn;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using RenviRio.Communication;
using RenviRio.Communication.Wifi;
using RenviRio.FileOperations;
using TormeVan.Cloud.Services;
using TormeVan.Common;
using TormeVan.Common.Converters;
using TormeVan.Common.SavedProperties;
using TormeVan.Common.Services;
using TormeVan.Core.Archives.Services;
using TormeVan.Core.CartIds;
using TormeVan.Core.Communication;
using TormeVan.Core.Email;
using TormeVan.Core.FileIO;
using TormeVan.Core.Master;
using TormeVan.Core.ModeManager;
using TormeVan.Core.Operations.FarmInfoObject;
using TormeVan.Core.Operations.Runners;
using TormeVan.Core.Operations.Transfer;
using TormeVan.Core.Operations.Uef;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.Common;
using TormeVan.Parameters.Cart;
using TormeVan.Parameters.ControllerDateTime;
using TormeVan.Parameters.EepromCrcData;
using TormeVan.Parameters.JoystickControl;
using TormeVan.Parameters.Logging;
using TormeVan.Parameters.MachineControl;
using TormeVan.Parameters.MachineHours;
using TormeVan.Parameters.MachineSensorReading;
using TormeVan.Parameters.MachineStatus;
using TormeVan.Parameters.Merlin;
using TormeVan.Parameters.MemoryControl;
using TormeVan.Parameters.SmartFilterResult;
using TormeVan.Parameters.StoredParameters;
using TormeVan.Parameters.WifiSettings;
using TormeVan.Parameters.CurrentControllerFarmInfo;
using TormeVan.Parameters.MasterdataFileCrc;
using TormeVan.Parameters.MasterMode;
using TormeVan.Parameters.UnloadWeightChange;

namespace TormeVan.Core.Tests;

// The core services joined as 002's MauiProgram registers them, against the controller stand-in
// (TormeVan start values, a files folder) on 127.0.0.1, with the app's folders under a temp folder.
public sealed class Core : IDisposable
{
    /// <summary>
    /// Serves as the TCP connection timeout below. Because it is static, every fixture shares the
    /// same value.
    /// </summary>
    public static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    public readonly string Folder = Directory.CreateTempSubdirectory("tormevan-core").FullName;
    public readonly ControllerServer StandIn;
    public readonly ServiceProvider Services;
    /// <summary>
    /// Kept in a field so Dispose can close the connection this fixture created.
    /// </summary>
    private readonly TcpDeviceConnectionManager _manager;

    public Core()
    {
        StandIn = new ControllerServer(0, Directory.CreateDirectory(Path.Combine(Folder, "controller")).FullName);
        foreach (var line in File.ReadLines("tormevan-values.txt"))
            StandIn.Execute(line);
        StandIn.Start();
        // SetCurrent is static and non-public, so it is reached by reflection. The null-forgiving
        // call makes a missing method fail here with an exception rather than later. From here on,
        // FileSystem.Current reports Folder as AppDataDirectory.
        typeof(FileSystem).GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { new Files(Folder) });

        var logProvider = new LogProvider();
        var polls = new BackgroundThreadPollFactory();
        var info = new TcpDeviceConnectionInfo { Address = "127.0.0.1", Port = StandIn.Port, Timeout = Wait };
        _manager = new TcpDeviceConnectionManager(logProvider, new SocketFactory(), new List<TcpDeviceConnectionInfo> { info }, polls, false, 100);
        var connection = _manager.MainDeviceConnection;
        var device = new InlineDevice();
        // Every parameter container registered below comes from this master, so they all share the
        // one connection.
        var master = new MasterParameterContainer(device, connection);
        var resultListener = new ParameterResultListener(connection);

        var s = new ServiceCollection();
        s.AddSingleton<ILogProvider>(logProvider);
        s.AddSingleton<IFormsDevice>(device);
        s.AddSingleton<IBackgroundPollFactory>(polls);
        // Field initializers run before the constructor body, so Preferences is already set when
        // it is registered here.
        s.AddSingleton<IPreferences>(Preferences);
        s.AddSingleton<IUserDialogs>(UserDialogs.Instance);
        s.AddSingleton(connection);
        s.AddSingleton(master);
        s.AddSingleton<ILocalFileIO>(new LocalFileIO(Folder));
        // Each container is registered under its closed generic type, inferred from the call. If
        // the same type were registered twice, resolving it would return the later registration.
        s.AddSingleton(master.GetParameterContainer<IMachineSensorReadingParameter>(ContainerId.MachineSensorReading));
        s.AddSingleton(master.GetParameterContainer<IMachineStatusParameter>(ContainerId.MachineStatus));
        s.AddSingleton(master.GetParameterContainer<IMerlinWeightParameter>(ContainerId.MerlinWeight));
        s.AddSingleton(master.GetParameterContainer<IMerlinSettingsParameter>(ContainerId.MerlinSettings));
        s.AddSingleton(master.GetParameterContainer<IModeKeyParameter>(ContainerId.ModeKey));
        s.AddSingleton(master.GetParameterContainer<IModeRefreshParameter>(ContainerId.ModeRefresh));
        s.AddSingleton(master.GetParameterContainer<ISetControllerFarmInfo>(ContainerId.SetControllerFarmInfo));
        s.AddSingleton(master.GetParameterContainer<IJoystickControlParameter>(ContainerId.Joystick));
        s.AddSingleton(master.GetParameterContainer<IJoystickStatusesParameter>(ContainerId.JoystickStatus));
        s.AddSingleton(master.GetParameterContainer<IUnloadDetectedParameter>(ContainerId.UnloadDetected));
        s.AddSingleton(master.GetParameterContainer<IUnloadWeightChangeParameter>(ContainerId.UnloadWeightChange));
        s.AddSingleton(master.GetParameterContainer<ISmartFilterResultParameter>(ContainerId.SmartFilterResult));
        s.AddSingleton(master.GetParameterContainer<IMachineControlParameter>(ContainerId.MachineControl));
        s.AddSingleton(master.GetParameterContainer<IWifiParameter>(ContainerId.Wifi));
        s.AddSingleton(master.GetParameterContainer<ICartParameter>(ContainerId.Cart));
        s.AddSingleton(master.GetParameterContainer<IMemoryControlParameter>(ContainerId.MemoryControl));
        s.AddSingleton(master.GetParameterContainer<IEepromCrcDataParameter>(ContainerId.EepromCrcData));
        s.AddSingleton(master.GetParameterContainer<IMachineHoursParameter>(ContainerId.MachineHours));
        s.AddSingleton(master.GetParameterContainer<ILoggingParameter>(ContainerId.LoggingControl));
        // Unlike the others, this container comes from GetExtendedParameterContainer, and the
        // result is registered under whatever type that call returns.
        s.AddSingleton(master.GetExtendedParameterContainer<ICurrentControllerFarmInfoParameter>(ContainerId.CurrentControllerFarmInfo));
        s.AddSingleton(master.GetParameterContainer<IControllerFileCrcParameter>(ContainerId.ControllerFileCrc));
        s.AddSingleton(master.GetParameterContainer<IControllerDateTimeParameter>(ContainerId.ControllerDateTime));
        s.AddSingleton(master.GetParameterContainer<IStoredParameterControl>(ContainerId.StoredParameters));
        s.AddSingleton<IMasterModeKeyResultListener>(resultListener);
        // From here as MauiProgram registers them.
        s.AddSingleton<IVelmezoSavedProperties, VelmezoSavedProperties>();
        s.AddSingleton<IOperationModeManager, OperationModeManager>();
        s.AddSingleton<IParsingEngine, ParsingEngine>();
        s.AddSingleton<ISendingEngine, SendingEngine>();
        s.AddSingleton<IPendingOperationManager, PendingOperationManager>();
        s.AddSingleton<IActiveFarmObjects, ActiveFarmObjects>();
        s.AddSingleton<IMasterDataManager, MasterDataManager>();
        s.AddSingleton<ICrcFileService, CrcFileService>();
        s.AddSingleton<IFileService, FileService>();
        s.AddSingleton<IControllerFileIO, ControllerFileIO>();
        s.AddSingleton<IMasterDataFolder, MasterDataFolder>();
        s.AddSingleton<IMasterDataFileIO, MasterDataFileIO>();
        s.AddSingleton<IMasterDataSyncer, MasterDataSyncer>();
        // The type is fully qualified because CartIds is also the name of an imported namespace,
        // which would make the short name ambiguous.
        s.AddSingleton<ICartIds, TormeVan.Core.CartIds.CartIds>();
        // NoWifi reports that Wi-Fi is disabled and no network is connected.
        s.AddSingleton<IWifiInfo, NoWifi>();
        s.AddSingleton<IDiagnosticsEmailer, DiagnosticEmailer>();
        s.AddSingleton<IAttemptsAndDelayConfiguration, AttemptsAndDelayConfiguration>();
        s.AddSingleton<IWeightConverter, WeightConverter>();
        s.AddSingleton<IUnitSettings, UnitSettings>();
        s.AddSingleton<IArchiveDataManager, ArchiveDataManager>();
        s.AddSingleton<IVelmezoSerializer, VelmezoSerializer>();
        s.AddSingleton<IClearActiveDataService, ClearActiveDataService>();
        s.AddSingleton<IArchiveFileIOService, ArchiveFileIoService>();
        s.AddSingleton<IArchiveService, ArchiveService>();
        s.AddSingleton<IGetArchiveService, GetArchiveService>();
        s.AddSingleton<IArchiveConnectionValidator, ArchiveConnectionValidator>();
        s.AddSingleton<IArchivePendingOperationQueuer, ArchivePendingOperationQueuer>();
        s.AddSingleton<ICreateArchiveService, CreateArchiveService>();
        s.AddSingleton<IUnloadNameUpdaterService, UnloadNameUpdaterService>();
        s.AddSingleton<IBinOperations, BinOperations>();
        s.AddSingleton<ICropOperations, CropOperations>();
        s.AddSingleton<IOffsetOperations, OffsetOperations>();
        s.AddSingleton<IFieldOperations, FieldOperations>();
        s.AddSingleton<ITruckOperations, TruckOperations>();
        s.AddSingleton<IClientOperations, ClientOperations>();
        s.AddSingleton<IFarmOperations, FarmOperations>();
        s.AddSingleton<IFarmOperationRunner, FarmOperationRunner>();
        s.AddSingleton<ITransferOperations, TransferOperations>();
        s.AddSingleton<ITransferOperationRunner, TransferOperationRunner>();
        s.AddSingleton<IUefOperations, UefOperations>();
        s.AddSingleton<IUefOperationRunner, UefOperationRunner>();
        s.AddSingleton<IOperationRunner, OperationRunner>();
        s.AddSingleton<IGuidConverterService, GuidConverterService>();
        s.AddSingleton<IFailedDeserializeService, FailedDeserializeService>();
        s.AddSingleton<IUefPurgeService, UefPurgeService>();
        s.AddSingleton<IImportService, CsvImportService>();
        s.AddSingleton<IServiceResolver, ServiceResolver>();
        s.AddSingleton<ITransformerService, SyvofenCloudTransformationService>();
        // Type-registered singletons are built lazily, on the first request for them or for a
        // service that depends on them.
        Services = s.BuildServiceProvider();
        // Resolving both engines here builds them, and everything they depend on, before any test
        // runs. The returned instances are discarded because the provider keeps them.
        Services.GetRequiredService<IParsingEngine>();
        Services.GetRequiredService<ISendingEngine>();
    }

    /// <summary>
    /// This throws InvalidOperationException when T is not registered, so a missing registration
    /// fails the test at once.
    /// </summary>
    public T Get<T>() => Services.GetRequiredService<T>();

    /// <summary>
    /// This shortcut lets tests compare file operation results without naming the enum each time.
    /// </summary>
    public const ControllerFileOperationResult Success = ControllerFileOperationResult.Success;

    /// <summary>
    /// The field is public so tests can set or inspect values. Each fixture has its own instance,
    /// so values do not carry over between fixtures.
    /// </summary>
    public readonly Prefs Preferences = new();

    public void Dispose()
    {
        ((SendingEngine)Get<ISendingEngine>()).Polling = false;
        _manager.Dispose();
        StandIn.Stop();
    }

    public sealed class Prefs : IPreferences
    {
        /// <summary>
        /// Every method ignores sharedName, so all shared names read and write this single
        /// dictionary.
        /// </summary>
        private readonly Dictionary<string, object> _values = new();
        public bool ContainsKey(string key, string sharedName = null) => _values.ContainsKey(key);
        public void Remove(string key, string sharedName = null) => _values.Remove(key);
        public void Clear(string sharedName = null) => _values.Clear();
        public void Set<T>(string key, T value, string sharedName = null) => _values[key] = value;
        /// <summary>
        /// The stored value is unboxed to T, so the type must match exactly. For example,
        /// Set&lt;int&gt;("a", 5) followed by Get&lt;long&gt;("a", 0) throws InvalidCastException
        /// instead of returning 5 or the default.
        /// </summary>
        public T Get<T>(string key, T defaultValue, string sharedName = null) => _values.TryGetValue(key, out var v) ? (T)v : defaultValue;
    }

    private sealed class Files(string root) : IFileSystem
    {
        public string AppDataDirectory => root;
        /// <summary>
        /// The cache folder is created under root on every read. CreateDirectory does nothing if
        /// the folder already exists, so repeated reads return the same path.
        /// </summary>
        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(root, "cache")).FullName;
        /// <summary>
        /// No app package files exist here, so this always reports false, and the open method below
        /// always throws.
        /// </summary>
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(false);
        public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new FileNotFoundException(filename);
    }

    /// <summary>
    /// Runs every callback synchronously on the calling thread, so events and main-thread actions
    /// finish before the call returns.
    /// </summary>
    private sealed class InlineDevice : IFormsDevice
    {
        /// <summary>
        /// No timer exists here; any code path that starts one throws NotSupportedException.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public void FireOnUiThread(Delegate del, object sender, EventArgs e) => EventsHelper.Fire(del, sender, e);
        public void FireOnUiThreadGeneric(Delegate del, object sender, object e) => EventsHelper.Fire(del, sender, e);
        public void BeginInvokeOnMainThread(Action action) => action();
        public bool IsIOS() => false;
        public bool IsAndroid() => false;
        public bool IsUWP() => false;
        public void OpenUri(Uri uri) => throw new NotSupportedException();
    }

    /// <summary>The tests reach the stand-in without a Wi-Fi network.</summary>
    private sealed class NoWifi : IWifiInfo
    {
        public bool WifiEnabled => false;
        public string ConnectedSSID => string.Empty;
        /// <summary>
        /// The empty accessors drop any handler that is added, so subscribers are never notified.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { } remove { } }
    }

    private sealed class LogProvider : ILogProvider
    {
        /// <summary>
        /// Each logger comes straight from Common.Logging's LogManager for type T.
        /// </summary>
        public ILog GetLogger<T>() => LogManager.GetLogger<T>();
    }
}
