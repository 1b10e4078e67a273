/*
 * Declares one awaitable permission check whose bool result tells callers whether they can go
 * ahead.
 */
namespace TormeVan.Common.Common
{
    public interface INearbyWifiDevicesPermissionService
    {
        public Task<bool> CheckAndRequestPermissions();
    }
}
