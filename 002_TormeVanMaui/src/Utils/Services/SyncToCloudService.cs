/*
 * Pushes the selected offline cart's local changes to the cloud and turns the cloud's reply into
 * pending operations; it can also clear a truck on the cloud. SyncDeviceToCloud runs in order:
 * fetch checksums since the cart's last sync, have the transformer build a sync container, send it
 * with CartSync, queue the returned operations and grant execute permission, then hand archived
 * transactions to the transformer. A busy flag makes a second call return while one is running,
 * and SelectedCart and LastSync look the cart up in saved properties on each read.
 */
using TormeVan.Maui;
using Acr.UserDialogs;
using TormeVan.Cloud.Services;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Farm.FarmObjects;
using System;
using System.Linq;
using System.Threading.Tasks;
using global::Common.Logging;

namespace TormeVan.Maui.Utils.Services;

public class SyncToCloudService : ISyncToCloudService
{
    /// <summary>
    /// True from the start of the try block until the finally block; a sync call arriving meanwhile
    /// only logs a warning and returns.
    /// </summary>
    private bool _isBusyWithSync;
    private readonly IVelmezoSavedProperties _velmezoSavedProperties;
    private readonly IUserDialogs _userDialogs;
    private readonly ILog _logger;
    private readonly IPendingOperationManager _pendingOperationManager;
    private readonly ITransformerService _transformerService;
    private readonly ICloudRestService _cloudRestService;

    public SyncToCloudService(
        IVelmezoSavedProperties velmezoSavedProperties,
        IUserDialogs userDialogs,
        IPendingOperationManager pendingOperationManager,
        ITransformerService transformerService,
        ICloudRestService cloudRestService,
        global::Common.Tools.ILogProvider logProvider)
    {
        _velmezoSavedProperties = velmezoSavedProperties;
        _userDialogs = userDialogs;
        _pendingOperationManager = pendingOperationManager;
        _transformerService = transformerService;
        _cloudRestService = cloudRestService;
        _logger = logProvider.GetLogger<SyncToCloudService>();
    }

    public CartInformation SelectedCart
    {
        get
        {
            // Missing saved properties, a missing cart map or an unknown selected key yield a new
            // CartInformation instead of throwing.
            if (!(_velmezoSavedProperties?.CartIds?.ContainsKey(_velmezoSavedProperties.SelectedCartGuid) ?? false))
            {
                return new();
            }

            return _velmezoSavedProperties.CartIds[_velmezoSavedProperties.SelectedCartGuid];
        }
    }

    public async Task ClearTruck(Truck truck)
    {
        _logger.Info($"Clearing truck on cloud {truck.Name} ({truck.Id})");

        // Only the Success flag of the reply is read; either outcome is logged and shown as a
        // five-second toast.
        if ((await _cloudRestService.ClearTruck(truck.Id)).Success)
        {
            _logger.Info($"Truck on cloud {truck.Name} ({truck.Id}) cleared");
            _userDialogs.Toast("Truck: " + truck.Name + " on Cloud cleared", TimeSpan.FromSeconds(5));
        }
        else
        {
            _logger.Warn($"Failed to clear truck on cloud {truck.Name} ({truck.Id})");
            _userDialogs.Toast("Failed to clear truck: " + truck.Name + " on Cloud", TimeSpan.FromSeconds(5));
        }
    }

    public string LastSync
    {
        get
        {
            // DateTime.MinValue marks a cart that has never synced and is shown as "Never"; other
            // times are formatted in invariant culture, month/day/year with 24-hour time.
            if (SelectedCart.LastCloudSyncDateTime != DateTime.MinValue)
            {
                return SelectedCart.LastCloudSyncDateTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            return "Never";
        }
    }

    public async Task SyncDeviceToCloud()
    {
        if (_isBusyWithSync)
        {
            _logger.Warn("Already syncing to cloud");
            return;
        }

        // Without a selected cart present in the map, the user is alerted and nothing is sent; the
        // busy flag is not set on this path.
        if (_velmezoSavedProperties?.CartIds?.ContainsKey(_velmezoSavedProperties.SelectedCartGuid) != true)
        {
            await _userDialogs.AlertAsync(new AlertConfig
            {
                Title = TormeVan.Common.ResourceStrings.NoOfflineCartSelected,
                Message = string.Format(TormeVan.Common.ResourceStrings.NoOfflineCartSelectedMessage, "Sync")
            });
            return;
        }

        try
        {
            _isBusyWithSync = true;

            _logger.Info("[PusherService] Cloud data sync process started");
            Console.WriteLine("[PusherService] Cloud data sync process started");

            // The last sync time is converted to UTC both for this request and for the transformer
            // call below.
            var checksumsResponse = await _cloudRestService.Checksums(SelectedCart.LastCloudSyncDateTime.ToUniversalTime());

            _logger.Info("Done retrieving checksums from cloud");

            // A null checksum or sync response skips the remaining steps but still reaches the
            // completion log.
            if (checksumsResponse != null)
            {
                _logger.Info("Transforming local changes to cloud-compatible types");
                _transformerService.InitializeTransformationService();
                var transformedCloudData = await _transformerService.TransformControllerDataToCloudDataSyncContainer(checksumsResponse, SelectedCart.LastCloudSyncDateTime.ToUniversalTime());

                _logger.Info("Syncing local changes to cloud and retrieving new data");
                var syncResponse = await _cloudRestService.CartSync(transformedCloudData);

                if (syncResponse != null)
                {
                    _logger.Info("Converting cloud response to pending operations");
                    var pendingOperations = _transformerService.TransformFarmDataFromCloudToPendingOperations(syncResponse).ToList();

                    // Execute permission is granted only when at least one operation was queued;
                    // archived transactions are transformed either way.
                    if (pendingOperations.Any())
                    {
                        await _pendingOperationManager.QueueOperations(pendingOperations.ToList());
                        _pendingOperationManager.GrantExecutePermission();
                    }

                    _transformerService.TransformArchivedCloudTransactionsToArchivePendingOperationsContainer(syncResponse);
                }
            }

            // This method never sets LastCloudSyncDateTime itself; the value is read again from
            // the selected cart here.
            _logger.Info($"[PusherService] Sync complete with LastSync: {SelectedCart.LastCloudSyncDateTime}");
            Console.WriteLine($"[PusherService] Sync complete  with LastSync: {SelectedCart.LastCloudSyncDateTime}");
        }
        catch (Exception ex)
        {
            _isBusyWithSync = false;
            // Exceptions are logged at Info level and swallowed, so the caller's await completes
            // normally after a failure.
            _logger.Info("[PusherService] Sync failed: " + ex.Message);
            Console.WriteLine("[PusherService] Sync failed: " + ex.Message);
        }
        finally
        {
            // Clears the flag on every exit from the try block, success or failure.
            _isBusyWithSync = false;
        }
    }
}
