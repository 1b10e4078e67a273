/*
 * Declares the cloud REST operations: login and registration return a ResponseStatus, sync calls
 * exchange container models, and checksums are requested with or without a last-sync time.
 */
using TormeVan.Cloud.Models;
using TormeVan.Cloud.RestClient;
using TormeVan.Cloud.Responses;

namespace TormeVan.Cloud.Services;

public interface ICloudRestService
{
    Guid ConnectedCartId { get; }

    /// <summary>
    /// Handlers receive the SyvofenCloudResponse itself, the type IRestClient returns.
    /// </summary>
    event EventHandler<SyvofenCloudResponse> UnsuccessfulResponseReceived;

    Task<ResponseStatus> Login(string email, string password);
    Task<ResponseStatus> Register(Register registerModel);
    Task<FarmDataSyncContainer> GetRestoreFarmData();
    Task<FarmDataSyncContainer> CartSync(DataSyncContainer dataSyncContainer);
    Task<ParameterSyncContainer> CartParameterSync(ParameterSyncContainer parameterSyncContainer);
    Task<ChecksumResponse> Checksums(DateTime lastSyncDateTime);
    Task<ChecksumResponse> Checksums();
    Task<SyncStatusResponse> SyncStatus();
    Task<ResponseStatus> ClearTruck(Guid truckId);
}
