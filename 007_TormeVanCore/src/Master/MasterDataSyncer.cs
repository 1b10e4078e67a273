using System.ComponentModel;
using Common.Logging;
using Common.Tools;
using Stateless;
using Stateless.Reflection;
using TormeVan.Common.Enums;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.CartIds;
using TormeVan.Core.Communication;
using TormeVan.Core.DataModels;
using TormeVan.Core.FileIO;
using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.CurrentControllerFarmInfo;
using RenviRio.Communication;

namespace TormeVan.Core.Master;

/// <summary>
/// Keeps the local master data (farm info, unloads, transfers, pending operations) in step with
/// the controller's files. Start: the selected cart's local files are loaded (Initialize); once the controller is
/// connected, a controller reporting another cart id than the selected cart's makes that cart the selected one and its
/// local files are loaded, and the connected cart's identification is saved (UpdateCartId); then a restore point is
/// saved, master mode is requested (ApplyConnection), and the
/// controller's farm info, unloads, unload event logs and transfers are pulled and read in, and its
/// config files pulled as the restore.* files a restore point keeps
/// (FileSync); a file the controller lacks is pushed from the local copy. The active farm objects
/// are loaded after the farm info. In Hold, queued pending
/// operations are applied once the user has granted execute permission (ApplyOperations): they
/// run on the local data, the farm info and transfers are pushed to the controller, the executed
/// ones are cleared, and the files other than the farm info are pulled again. A failed file operation ends in
/// FileSyncFailure; a lost connection in Disconnected, from where a reconnect starts over. Once
/// the local files are loaded the sending engine polls the controller's parameters. Offline, a cart picked from the
/// saved ones (CartIds.ChangeCart) becomes the selected cart and its local files are loaded.
/// </summary>
public class MasterDataSyncer : IMasterDataSyncer
{
    private enum Trigger
    {
        Initialize,
        VerifyConnection,
        Connected,
        Disconnected,
        RestorePointCreated,
        MasterModeAcquired,
        FilesSynced,
        FileSyncFailed,
        OperationsQueued,
        PermissionGranted,
        PermissionDenied,
        FirmwareUpdateRequired,
        CartIdChanged,
        CartIdUpdated,
    }

    private readonly ILog _logger;
    private readonly IDeviceConnection _deviceConnection;
    private readonly IOperationModeManager _operationModeManager;
    private readonly IMasterDataManager _masterDataManager;
    private readonly IMasterDataFileIO _masterDataFileIO;
    private readonly IPendingOperationManager _pendingOperationManager;
    private readonly IVelmezoSavedProperties _savedProperties;
    private readonly ISendingEngine _sendingEngine;
    private readonly IActiveFarmObjects _activeFarmObjects;
    private readonly ICartIds _cartIds;
    private readonly ICurrentControllerFarmInfoParameter _controllerFarmInfo;
    private readonly StateMachine<MasterDataState, Trigger> _machine;
    private readonly SemaphoreSlim _fireLock = new(1, 1);

    public MasterDataSyncer(ILogProvider logProvider, IDeviceConnection deviceConnection, IOperationModeManager operationModeManager,
        IMasterDataManager masterDataManager, IMasterDataFileIO masterDataFileIO, IPendingOperationManager pendingOperationManager,
        IVelmezoSavedProperties savedProperties, ISendingEngine sendingEngine, IActiveFarmObjects activeFarmObjects,
        ICartIds cartIds, ICurrentControllerFarmInfoParameter controllerFarmInfo)
    {
        _logger = logProvider.GetLogger<MasterDataSyncer>();
        _deviceConnection = deviceConnection;
        _operationModeManager = operationModeManager;
        _masterDataManager = masterDataManager;
        _masterDataFileIO = masterDataFileIO;
        _pendingOperationManager = pendingOperationManager;
        _savedProperties = savedProperties;
        _sendingEngine = sendingEngine;
        _activeFarmObjects = activeFarmObjects;
        _cartIds = cartIds;
        _controllerFarmInfo = controllerFarmInfo;

        _machine = new StateMachine<MasterDataState, Trigger>(MasterDataState.Start, FiringMode.Queued);
        _machine.Configure(MasterDataState.Start)
            .Permit(Trigger.Initialize, MasterDataState.Initialize);
        _machine.Configure(MasterDataState.Initialize)
            .OnEntryAsync(InitializeAsync)
            .Permit(Trigger.VerifyConnection, MasterDataState.VerifyConnection);
        _machine.Configure(MasterDataState.VerifyConnection)
            .OnEntryAsync(() => _machine.FireAsync(!_deviceConnection.ConnectionStatus ? Trigger.Disconnected
                : ExpectedControllerSoftware() ? Trigger.Connected : Trigger.FirmwareUpdateRequired))
            .Permit(Trigger.Connected, MasterDataState.UpdateCartId)
            .Permit(Trigger.FirmwareUpdateRequired, MasterDataState.FirmwareUpdateRequired)
            .Permit(Trigger.Disconnected, MasterDataState.Disconnected);
        // Another controller software: the app asks for reprogramming and waits; the reprogrammed controller
        // restarts, and its new connection is verified again.
        _machine.Configure(MasterDataState.FirmwareUpdateRequired)
            .OnEntry(() => ReprogrammingRequired?.Invoke(this, EventArgs.Empty))
            .Permit(Trigger.Disconnected, MasterDataState.Disconnected);
        _machine.Configure(MasterDataState.UpdateCartId)
            .OnEntryAsync(UpdateCartIdAsync)
            .Permit(Trigger.CartIdUpdated, MasterDataState.CreateRestorePoint)
            .Permit(Trigger.Disconnected, MasterDataState.Disconnected);
        _machine.Configure(MasterDataState.Disconnected)
            .OnEntry(_operationModeManager.ResetConnection)
            .InternalTransitionAsync(Trigger.CartIdChanged, _ => SelectCartAsync())
            .Permit(Trigger.Connected, MasterDataState.VerifyConnection)
            .Ignore(Trigger.Disconnected);
        _machine.Configure(MasterDataState.CreateRestorePoint)
            .OnEntryAsync(CreateRestorePointAsync)
            .Permit(Trigger.RestorePointCreated, MasterDataState.ApplyConnection)
            .Permit(Trigger.Disconnected, MasterDataState.Disconnected);
        _machine.Configure(MasterDataState.ApplyConnection)
            .OnEntryAsync(ApplyConnectionAsync)
            .Permit(Trigger.MasterModeAcquired, MasterDataState.FileSync)
            .Permit(Trigger.Disconnected, MasterDataState.Disconnected);
        _machine.Configure(MasterDataState.FileSync)
            .OnEntryAsync(t => FileSyncAsync(t.Source == MasterDataState.ApplyOperations))
            .Permit(Trigger.FilesSynced, MasterDataState.Hold)
            .Permit(Trigger.FileSyncFailed, MasterDataState.FileSyncFailure)
            .Permit(Trigger.Disconnected, MasterDataState.Disconnected)
            .Ignore(Trigger.OperationsQueued);
        _machine.Configure(MasterDataState.FileSyncFailure)
            .OnEntry(() => FileOperationFailed?.Invoke(this, EventArgs.Empty))
            .Permit(Trigger.Disconnected, MasterDataState.Disconnected)
            .Ignore(Trigger.OperationsQueued);
        _machine.Configure(MasterDataState.Hold)
            .OnEntryAsync(HoldAsync)
            .PermitIf(Trigger.OperationsQueued, MasterDataState.ApplyOperations, () => _pendingOperationManager.HasExecutePermission)
            .PermitIf(Trigger.OperationsQueued, MasterDataState.RequestExecutePermission, () => !_pendingOperationManager.HasExecutePermission)
            .Permit(Trigger.Disconnected, MasterDataState.Disconnected)
            .Ignore(Trigger.PermissionDenied);
        _machine.Configure(MasterDataState.RequestExecutePermission)
            .OnEntry(_pendingOperationManager.RequestExecutePermission)
            .Permit(Trigger.PermissionGranted, MasterDataState.ApplyOperations)
            .Permit(Trigger.PermissionDenied, MasterDataState.Hold)
            .Permit(Trigger.Disconnected, MasterDataState.Disconnected)
            .Ignore(Trigger.OperationsQueued);
        _machine.Configure(MasterDataState.ApplyOperations)
            .OnEntryAsync(ApplyOperationsAsync)
            .Permit(Trigger.FilesSynced, MasterDataState.FileSync)
            .Permit(Trigger.FileSyncFailed, MasterDataState.FileSyncFailure)
            .Permit(Trigger.Disconnected, MasterDataState.Disconnected)
            .Ignore(Trigger.OperationsQueued)
            .Ignore(Trigger.PermissionGranted);
        _machine.OnTransitioned(t =>
        {
            _logger.Info($"Master data: {t.Source} -> {t.Destination} ({t.Trigger})");
            MasterDataStatusUpdated?.Invoke(this, new MasterDataEventArgs(t.Destination, MasterDataStatusCode.OK));
        });

        _deviceConnection.ConnectionStatusChanged += (s, connected) => _ = FireFromEventAsync(connected ? Trigger.Connected : Trigger.Disconnected);
        _operationModeManager.PropertyChanged += OperationModeManagerOnPropertyChanged;
        _pendingOperationManager.OperationQueued += (s, e) => _ = FireFromEventAsync(Trigger.OperationsQueued);
        _pendingOperationManager.ExecutePermissionSet += (s, granted) => _ = FireFromEventAsync(granted ? Trigger.PermissionGranted : Trigger.PermissionDenied);
        _cartIds.UpdateCart += (s, e) => _ = FireFromEventAsync(Trigger.CartIdChanged);
    }

    public MasterDataState CurrentState => _machine.State;

    /// <summary>
    /// The connected controller runs the software the app expects: major, minor and patch match.
    /// </summary>
    private bool ExpectedControllerSoftware()
    {
        var connected = _deviceConnection.DeviceInformation.ApplicationSoftwareVersion;
        var expected = _savedProperties.ExpectedControllerVersion;
        return connected.Major == expected.Major && connected.Minor == expected.Minor && connected.Patch == expected.Patch;
    }

    public event EventHandler<MasterDataEventArgs> MasterDataStatusUpdated;
    public event EventHandler<EventArgs> ReprogrammingRequired;
    public event EventHandler<EventArgs> ParameterUpdatesTimedOut;
    public event EventHandler<EventArgs> ControllerUninitializedDetected;
    public event EventHandler<EventArgs> CartIdChanged;
    public event EventHandler<EventArgs> CartSerialHasNotBeenSet;
    public event EventHandler<EventArgs> FileOperationFailed;
    public event EventHandler<EventArgs> MasterConnectionRequired;
    public event EventHandler<bool> DataMigrationInProgress;
    public event EventHandler DataMigrationFailed;

    public StateMachineInfo GetInfo() => _machine.GetInfo();

    public Task StartMasterDataSyncer() => FireFromEventAsync(Trigger.Initialize);

    /// <summary>
    /// Events from the connection, the mode manager and the pending operations arrive on other
    /// threads; each fires its trigger only where the current state takes it.
    /// </summary>
    private async Task FireFromEventAsync(Trigger trigger)
    {
        await _fireLock.WaitAsync();
        try
        {
            if (_machine.CanFire(trigger))
                await _machine.FireAsync(trigger);
        }
        catch (Exception e)
        {
            _logger.Error($"Master data state {_machine.State}, trigger {trigger} failed", e);
        }
        finally
        {
            _fireLock.Release();
        }
    }

    private void OperationModeManagerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IOperationModeManager.IsConnectedAsMaster) && _operationModeManager.IsConnectedAsMaster)
            _ = FireFromEventAsync(Trigger.MasterModeAcquired);
    }

    private async Task InitializeAsync()
    {
        await LoadSelectedCartAsync();
        // The controller's parameters (the master key among them) are polled from here on.
        _sendingEngine.Polling = true;
        await _machine.FireAsync(Trigger.VerifyConnection);
    }

    /// <summary>
    /// Reads in the selected cart's local files, each cart's in its own folder.
    /// </summary>
    private async Task LoadSelectedCartAsync()
    {
        await _masterDataFileIO.SetSelectedMasterDataDirectory(_savedProperties.SelectedCartGuid.ToString());
        await _masterDataManager.InitializeCrcCheckFile();
        await _masterDataManager.InitializeFarmInfoFromFile();
        // The active objects come before the unloads and transfers, whose reading updates them.
        await _activeFarmObjects.InitializeActiveObjectsFromFile(_masterDataManager.FarmInfo);
        await _masterDataManager.InitializeUnloadsFromFile();
        await _masterDataManager.InitializeTransfersFromFile();
        await _pendingOperationManager.InitializeFromFile();
    }

    /// <summary>
    /// The cart id the controller farm info holds (the connected controller's, or the cart picked offline, which
    /// CartIds.ChangeCart sets there) becomes the selected cart, and its local files are read in.
    /// </summary>
    private async Task SelectCartAsync()
    {
        _savedProperties.SelectedCartGuid = _controllerFarmInfo.CartGuid;
        await LoadSelectedCartAsync();
        _masterDataManager.RaisePropertyChangedEvents();
        CartIdChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The controller's cart id comes with its active farm info, polled from the connection on: the first reading
    /// is waited for (5 s at most). Another cart's controller makes its cart the selected one; the connected cart's
    /// identification is saved.
    /// </summary>
    private async Task UpdateCartIdAsync()
    {
        for (var wait = 0; wait < 50 && !_controllerFarmInfo.IsReceivingUpdates(); wait++)
            await Task.Delay(100);
        if (_controllerFarmInfo.CartGuid != _savedProperties.SelectedCartGuid)
            await SelectCartAsync();
        await _cartIds.SaveCartIds();
        await _machine.FireAsync(Trigger.CartIdUpdated);
    }

    private async Task CreateRestorePointAsync()
    {
        await _masterDataFileIO.SaveCurrentRestoreData();
        await _machine.FireAsync(Trigger.RestorePointCreated);
    }

    private async Task ApplyConnectionAsync()
    {
        if (_operationModeManager.IsConnectedAsMaster)
        {
            await _machine.FireAsync(Trigger.MasterModeAcquired);
            return;
        }

        _operationModeManager.RequestMasterMode();
        _operationModeManager.SendMasterConnectRequest();
    }

    /// <summary>
    /// After applying operations the farm info the controller holds is the one just pushed, so it is not read
    /// in again (a new copy would leave the open pages holding farm objects the farm info no longer has).
    /// </summary>
    private async Task FileSyncAsync(bool farmInfoPushed)
    {
        var synced = (farmInfoPushed || await SyncFile(MasterDataFile.FarmInfo, _masterDataFileIO.PullFarmInfoFromController, _masterDataFileIO.PushFarmInfoToController))
                     && await SyncFile(MasterDataFile.Transfers, _masterDataFileIO.PullTransfersFromController, _masterDataFileIO.PushTransfersToController);

        if (synced)
        {
            foreach (var unloadFile in await _masterDataFileIO.PullUnloadsFromController())
            {
                if (unloadFile.Value.ResultCode == ControllerFileOperationResult.Success)
                    await _masterDataManager.TryUpdateFromTemporaryFile(MasterDataFile.SplitUnloadList, unloadFile.Key);
                else
                    synced = false;
            }

            await _masterDataManager.UpdateUnloadsFromFiles();
            for (var block = EepromBlock.MACHINE_HOURS; block < EepromBlock.NUMBER_EEPROM_BLOCKS; block++)
                await _masterDataFileIO.PullConfigFileFromController(block);
            await _masterDataFileIO.PullMissingUnloadEventLogsFromController();
            await _masterDataManager.AddUnloadsFromUefFiles();
            await _activeFarmObjects.InitializeActiveObjectsFromFile(_masterDataManager.FarmInfo);
            _masterDataManager.RaisePropertyChangedEvents();
        }

        await _machine.FireAsync(synced ? Trigger.FilesSynced : Trigger.FileSyncFailed);
    }

    /// <summary>
    /// Pulls the controller's copy of a file and reads it in; a file the controller lacks gets
    /// the local copy pushed instead.
    /// </summary>
    private async Task<bool> SyncFile(MasterDataFile file, Func<Task<ControllerFileOperationResultData>> pull, Func<Task<ControllerFileOperationResultData>> push)
    {
        var pulled = await pull();
        switch (pulled.ResultCode)
        {
            case ControllerFileOperationResult.Success:
                return await _masterDataManager.TryUpdateFromTemporaryFile(file);
            case ControllerFileOperationResult.FileNotFound:
                return (await push()).ResultCode == ControllerFileOperationResult.Success;
            default:
                _logger.Warn($"Pulling {file} from the controller ended {pulled.ResultCode}");
                return false;
        }
    }

    private async Task HoldAsync()
    {
        if (_pendingOperationManager.HasUnexecutedOperations && _pendingOperationManager.HasExecutePermission)
            await _machine.FireAsync(Trigger.OperationsQueued);
    }

    private async Task ApplyOperationsAsync()
    {
        await _masterDataManager.ExecutePendingOperations(false);
        // The unload files the operations changed go back too, or the next pull would undo their edits.
        var unloads = _masterDataManager.Loads.UpdatedIndexes.ToList();
        var pushed = (await _masterDataFileIO.PushFarmInfoToController()).ResultCode == ControllerFileOperationResult.Success
                     && (await _masterDataFileIO.PushTransfersToController()).ResultCode == ControllerFileOperationResult.Success
                     && (unloads.Count == 0 || (await _masterDataFileIO.PushUnloadsToController(unloads)).All(r => r.ResultCode == ControllerFileOperationResult.Success));
        if (pushed)
            await _pendingOperationManager.ClearSuccessfullyExecuted();
        await _machine.FireAsync(pushed ? Trigger.FilesSynced : Trigger.FileSyncFailed);
    }
}
