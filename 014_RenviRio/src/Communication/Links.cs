using System.ComponentModel;
using Common.Tools;

namespace RenviRio.Communication
{
    /// <summary>
    /// A byte stream to a device (a TCP socket, a Bluetooth serial port) under a device
    /// connection.
    /// </summary>
    public interface ISerialConnection
    {
        bool Connected { get; }

        bool Open(object args);

        void Close();

        /// <summary>
        /// The number of bytes written, 0 on failure.
        /// </summary>
        uint Send(byte[] buffer, uint size);

        /// <summary>
        /// The next byte, waiting for it; -1 when none could be read.
        /// </summary>
        short Receive();
    }

    public interface IBluetoothClassicConnection : ISerialConnection
    {
        string BluetoothName { get; set; }

        string MacAddress { get; set; }

        string Protocol { get; set; }

        bool DisconnectRequested { get; set; }
    }

    public class BluetoothClassicDeviceInfo
    {
        public string Name { get; set; }

        public string MacAddress { get; set; }

        public bool IsBound { get; set; }
    }

    public interface IBluetoothClassicAdapter : IDisposable
    {
        bool IsBluetoothSuported { get; }

        IBluetoothClassicConnection CreateBluetoothClassicConnection(ILogProvider logProvider);

        bool EnableBluetooth();

        bool DisableBluetooth();

        List<BluetoothClassicDeviceInfo> GetAvailablePairedDevices();
    }

    /// <summary>
    /// The Wi-Fi network the app reaches its controller through.
    /// </summary>
    public interface IWifiInfo : INotifyPropertyChanged
    {
        bool WifiEnabled { get; }

        string ConnectedSSID { get; }
    }
}
