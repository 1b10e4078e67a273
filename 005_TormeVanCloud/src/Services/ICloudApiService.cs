using TormeVan.Cloud.Models;

namespace TormeVan.Cloud.Services;

public interface ICloudApiService
{
    /// <summary>
    /// Publishes a farm object instantly to the cloud (realtime update)
    /// </summary>
    /// <param name="data">The farm object data to publish</param>
    /// <returns>Task representing the async operation</returns>
    Task SendFarmObjectUpdateAsync(FarmObjectsData data);
}
