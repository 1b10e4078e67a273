using RenviRio.Protocol;
using RenviRio.Protocol.Messages;
using RenviRio.Protocol.Messages.DataPages;

namespace RenviRio.Communication
{
    public enum DeviceConnectionType
    {
        Wifi,
    }

    public delegate void PacketReceivedEventHandler(IDeviceConnection device, PacketReceivedEventArgs args);

    public class PacketReceivedEventArgs : EventArgs
    {
        public PacketReceivedEventArgs(ReceivedPacket receivedPacket)
        {
            ReceivedPacket = receivedPacket;
        }

        public ReceivedPacket ReceivedPacket { get; }
    }

    /// <summary>
    /// A link to one controller. IsOpened is true while the link is up; ConnectionStatus turns
    /// true once the device has identified itself (DeviceInformation) and false when the link
    /// goes down. Events are raised on the connection's receive thread.
    /// </summary>
    public interface IDeviceConnection
    {
        byte Address { get; }

        DeviceConnectionType ConnectionType { get; }

        bool IsOpened { get; }

        bool ConnectionStatus { get; }

        /// <summary>
        /// Null until the device first answers; kept from the last answer after the link drops.
        /// </summary>
        DeviceInformation DeviceInformation { get; }

        event EventHandler<bool> ConnectionStatusChanged;

        /// <summary>
        /// Every packet that arrives with a good CRC.
        /// </summary>
        event PacketReceivedEventHandler PacketReceived;

        /// <summary>
        /// A packet whose CRC did not match; it is not passed to PacketReceived.
        /// </summary>
        event EventHandler<Packet> CrcPacketFail;

        /// <summary>
        /// False when the link took fewer bytes than the packet has; throws
        /// InvalidOperationException when the link is not open.
        /// </summary>
        bool Send(Packet packet);
    }

    public interface IBaseDeviceConnectionManager
    {
        /// <summary>
        /// The devices whose ConnectionStatus is true.
        /// </summary>
        IList<IDeviceConnection> ConnectedDevices { get; }

        event EventHandler<IList<IDeviceConnection>> ConnectedDevicesUpdated;
    }
}
