/*
 * GPS link states; DISABLED is 0, so it is also the enum's default value.
 */
namespace TormeVan.Common.Enums
{
    public enum GPSStatuses
    {
        DISABLED,
        CONNECTED,
        DISCONNECTED,
    }
}
