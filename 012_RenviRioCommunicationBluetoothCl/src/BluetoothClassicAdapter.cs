/*
 * Wraps the device's default Bluetooth adapter so callers can check support, turn the radio on or
 * off, list bonded devices and create connections that share the adapter. The constructor reads
 * the adapter once and sets IsBluetoothSuported from whether it is null. Enable, disable and the
 * device list check that flag first and return false or an empty list when it is false.
 */
namespace RenviRio.Communication.BluetoothClassic.Android
{
	using System.Collections.Generic;
    using System.Linq;

    using Common.Tools;
    using global::Android.Bluetooth;

    public class BluetoothClassicAdapter : IBluetoothClassicAdapter
    {
        private BluetoothAdapter _bluetoothAdapter;

        public BluetoothClassicAdapter()
        {
            this._bluetoothAdapter = BluetoothAdapter.DefaultAdapter; // Get the default adapter.

            // Check for Bluetooth support.
            if (this._bluetoothAdapter == null)
            {
                // A null default adapter means the device has no Bluetooth, so the field stays
                // null.
                this.IsBluetoothSuported = false;
                return;
            }

            this.IsBluetoothSuported = true;
        }

        public bool IsBluetoothSuported { get; private set; }

        public IBluetoothClassicConnection CreateBluetoothClassicConnection(ILogProvider logProvider)
        {
            // There is no support check here, so without Bluetooth the connection is given a null
            // adapter.
            return new BluetoothClassicConnection(this._bluetoothAdapter, logProvider.GetLogger<BluetoothClassicConnection>());
        }

        public bool DisableBluetooth()
        {
            var x = false;
            if (this.IsBluetoothSuported)
            {
                // False comes both from the platform call and from missing support, so callers
                // cannot tell the two apart.
                x = this._bluetoothAdapter.Disable();
            }

            return x;
        }

        public bool EnableBluetooth()
        {
            var x = false;
            if (this.IsBluetoothSuported)
            {
                x = this._bluetoothAdapter.Enable();
            }

            return x;
        }

        public List<BluetoothClassicDeviceInfo> GetAvailablePairedDevices()
        {
            var res = new List<BluetoothClassicDeviceInfo>();
            if (this.IsBluetoothSuported)
            {
                // Query paired devices.
                var pairedDevices = this._bluetoothAdapter.BondedDevices;

                // Add each bonded device to the result list.
                res.AddRange(pairedDevices.Select((BluetoothDevice bd) =>
                {
                    // Each device's bond state is read again, and only devices reported as Bonded
                    // pass the filter.
                    return new BluetoothClassicDeviceInfo()
                    {
                        Name = bd.Name,
                        MacAddress = bd.Address,
                        IsBound = (bd.BondState == Bond.Bonded)
                    };
                }).Where((BluetoothClassicDeviceInfo x) => x.IsBound));
            }

            return res;
        }

        public void Dispose()
        {
        }
    }
}
