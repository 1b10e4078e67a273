/*
 * Polling parameter container with read-write Wi-Fi SSID, password and ushort channel settings.
 */
using TormeVan.Parameters.Common;

namespace TormeVan.Parameters.WifiSettings
{
    public interface IWifiParameter : IPollingParameterContainer
    {
        string SSID { get; set; }
        string Password { get; set; }
        ushort Channel { get; set; }

    }
}
