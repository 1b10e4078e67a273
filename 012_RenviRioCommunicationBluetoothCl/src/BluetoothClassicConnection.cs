namespace RenviRio.Communication.BluetoothClassic.Android
{
	using System;
	using System.IO;
	using System.Linq;

	using Common.Logging;

	using global::Android.Bluetooth;

	using Java.Util;

	/// <summary>
	/// Serial-port link to one paired device; set MacAddress and BluetoothName before Open, then
	/// Send blocks and Receive single bytes.
	/// </summary>
	public class BluetoothClassicConnection : IBluetoothClassicConnection
	{
		private BluetoothSocket _socket = null; // device socket, through which data is transmitted
		private BluetoothAdapter _adapter;

		public bool Connected
		{
			get
			{
				if (null == this._socket)
				{
					return false;
				}

				return this._socket.IsConnected;
			}
		}

		public string BluetoothName { get; set; }

		public string MacAddress { get; set; }

		public string Protocol { get; set; }

		public bool DisconnectRequested { get; set; }

		private readonly byte[] _btReadDataBuffer = new byte[2000]; // where to store read data from BT device

		private int _numberOfBytesLastReadFromBT = 0;
		/// <summary>
		/// int.MaxValue keeps Receive from reading the buffer before the first Read, since no count
		/// can exceed it.
		/// </summary>
		private int _nextByteToProcessIndex = int.MaxValue;
		private readonly ILog _logger;
		public BluetoothClassicConnection(BluetoothAdapter bluetoothAdapter, ILog logger)
		{
			this._adapter = bluetoothAdapter;
			this._logger = logger;
		}

		public void Close()
		{
			// Resetting the index first makes any running reader go back to the socket, which is
			// null or closed, instead of handing out stale bytes.
			this._nextByteToProcessIndex = int.MaxValue; // Stop processing of received data, just in case RX background thread still is running.
			if (this._socket != null)
			{
				this._socket.Close();
				this._socket.Dispose();
				this._socket = null;
			}
		}

		public bool Open(object args)
		{
			try
			{
				// Get the BluetoothDevice object from the bluetoothAdapter
				if (this._adapter == null)
				{
					// Let the user know if the adapter is null.
					throw new Exception("No Bluetooth adapter found.");
				}

				if (!this._adapter.IsEnabled)
				{
					throw new Exception("Bluetooth adapter is not enabled.");
				}
				// BluetoothName is only checked for null; the device is matched by MacAddress
				// alone.
				if (null == this.BluetoothName)
				{
					throw new Exception("Paire Device from the available devices.");
				}
				// find a paired device with a matching address
				BluetoothDevice device =
					this._adapter.BondedDevices.Where((bd) => bd.Address == this.MacAddress).FirstOrDefault();
				if (device == null)
				{
					throw new Exception("Named device not found.");
				}

				// create an RFCOMM socket for the serial port profile
				this._socket =
					device.CreateRfcommSocketToServiceRecord(
						UUID.FromString("00001101-0000-1000-8000-00805f9b34fb"));

				// connect out
				this._socket.Connect();

			}
			catch (Exception e) when (e is IOException
				|| e is ArgumentNullException
				|| e is global::Java.Net.SocketException
				|| e is System.Net.Sockets.SocketException
				|| e is NullReferenceException
				|| e is global::Java.IO.IOException)
			{
				// Exceptions outside this filter, such as those thrown for a missing or disabled
				// adapter above, are not caught and reach the caller.
				this._logger.Trace("Connect failure OpenAsync ", e);
				return false;
			}

			return true;
		}

		public uint Send(byte[] buffer, uint size)
		{
			if (this._socket?.OutputStream != null)
			{
				try
				{
					this._socket.OutputStream.Write(buffer, 0, (int)size);
					this._socket.OutputStream.Flush();
				}
				catch (Exception e) when (e is ArgumentException
										  || e is ArgumentNullException
										  || e is ArgumentOutOfRangeException
										  || e is IOException
										  || e is global::Java.IO.IOException
										  || e is NotSupportedException
										  || e is ObjectDisposedException)
				{
					this._logger.Error("Exception on send : " + e.Message);
					return 0;
				}
			}
			else
			{
				// With no socket nothing is written and 0 is returned, so callers can tell a skipped
				// send from a sent one.
				return 0;
			}

			return size;
		}

		/// <summary>Receives a byte of data via Bluetooth port.</summary>
		/// <returns>The received byte, or -1 if no data could be read.</returns>
		public short Receive()
		{
			// Bytes left from the last driver read are served first; with 2000 bytes buffered,
			// 2000 calls return before the socket is read again.
			if (this._nextByteToProcessIndex < this._numberOfBytesLastReadFromBT) // still some bytes not processed?
			{
				// Yes! we already got some bytes from the driver => return with them.
				return this.GetNextLocalByte(); // assume that we never receive -1 !!
			}

			// No more bytes ready for processing and ready to read some more data from the driver?
			try
			{
				if (this._socket?.InputStream != null && this._socket.InputStream.CanRead && this._socket.IsConnected)
				{
					//Get some data from the driver.
					this._nextByteToProcessIndex = 0; // Start processing from the first byte.
					// Read blocks until data arrives; a result of 0 or less means no data, and -1
					// is returned.
					this._numberOfBytesLastReadFromBT = this._socket.InputStream.Read(
						this._btReadDataBuffer,
						0,
						this._btReadDataBuffer.Length);

					if (this._numberOfBytesLastReadFromBT <= 0)
					{
						return -1;
					}

					return this.GetNextLocalByte();
				}
			}
			catch (Exception e) when (e is NotSupportedException
				|| e is ObjectDisposedException
				|| e is global::Java.IO.IOException
				|| e is ArgumentException
				|| e is global::Java.Lang.NullPointerException)
			{
				this._logger.Error("Exception on receive : " + e.Message);
			}

			// -1 is outside the byte range 0 to 255, so it cannot be confused with a received
			// byte.
			return -1; 
		}

		private byte GetNextLocalByte()
		{
			var returnValue = this._btReadDataBuffer[this._nextByteToProcessIndex];
			this._nextByteToProcessIndex++;

			return returnValue;
		}
	}
}
