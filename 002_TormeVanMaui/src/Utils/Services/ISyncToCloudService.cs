/*
 * Declares a last-sync string, a device sync, and clearing one truck.
 */
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Utils.Services;

public interface ISyncToCloudService
{
	string LastSync { get; }

	Task SyncDeviceToCloud();
	Task ClearTruck(Truck truck);
}
