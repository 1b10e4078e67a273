/*
 * Reports Wi-Fi state computed from a device connection and a Wi-Fi parameter object, with no
 * cached values. Both properties are re-read on every access, and a change event from either
 * source announces both of them.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TormeVan.Parameters.WifiSettings;
using RenviRio.Communication;

namespace TormeVan.Wrappers;

public class WifiInfo : IWifiInfo, INotifyPropertyChanged
{
    private readonly IWifiParameter _wifiParameter;
    private readonly IDeviceConnection _deviceConnection;

    public WifiInfo(IWifiParameter wifiParameter, IDeviceConnection deviceConnection)
    {
        _wifiParameter = wifiParameter;
        _deviceConnection = deviceConnection;

        // Both sources trigger the same update, because both properties read the connection
        // status.
        _deviceConnection.ConnectionStatusChanged += (_, _) => UpdateProperties();

        _wifiParameter.PropertyChanged += (_, _) => UpdateProperties();
    }

    #region IWifiInfo Implementation

    public bool WifiEnabled => _deviceConnection.ConnectionType == DeviceConnectionType.Wifi && _deviceConnection.ConnectionStatus;
    /// <summary>
    /// Being disconnected gives an empty string, but the connection type is not checked, so any
    /// live connection still reports the parameter's SSID.
    /// </summary>
    public string ConnectedSSID => !_deviceConnection.ConnectionStatus ? string.Empty : _wifiParameter.SSID;

    #endregion

    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler? PropertyChanged;
    #endregion

    #region Private Methods
    private void UpdateProperties()
    {
        // Both names are raised separately so that listeners bound to either property refresh.
        RaisePropertyChanged(nameof(WifiEnabled));
        RaisePropertyChanged(nameof(ConnectedSSID));
    }

    private void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
