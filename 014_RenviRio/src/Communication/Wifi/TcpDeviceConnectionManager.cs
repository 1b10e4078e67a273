using Common.Logging;
using Common.Tools;
using Common.Tools.Background;
using RenviRio.Communication.Connection.Implementations;
using RenviRio.Communication.Wifi.Adapter;

namespace RenviRio.Communication.Wifi
{
    public class TcpDeviceConnectionInfo
    {
        public string Address { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// How long a connection attempt may take, and how long a device may stay silent before
        /// its connection counts as lost.
        /// </summary>
        public TimeSpan Timeout { get; set; }
    }

    public enum PlatformSocketType
    {
        /// <summary>
        /// The plain .NET socket.
        /// </summary>
        Default,
    }

    public class SocketFactory
    {
        public SocketFactory(PlatformSocketType socketType = PlatformSocketType.Default)
        {
        }

        public ISerialConnection CreateSocket() => new TcpSocketAdapter();
    }

    /// <summary>
    /// Keeps one connection per endpoint: the first is the main device, the others are slaves
    /// that are kept only while PollSlaves is true. Every poll period it opens what is closed,
    /// closes what stayed silent past its Timeout, and asks the open ones who they are (which
    /// keeps them talking); ConnectedDevicesUpdated follows when the connected set changes.
    /// </summary>
    public class TcpDeviceConnectionManager : IBaseDeviceConnectionManager, IDisposable
    {
        private readonly List<(TcpDeviceConnectionInfo Info, DeviceConnection Connection)> _devices;
        private readonly IBackgroundPoll _poll;
        private readonly ILog _logger;

        public TcpDeviceConnectionManager(ILogProvider logProvider, SocketFactory socketFactory,
            IList<TcpDeviceConnectionInfo> deviceConnectionInformation, IBackgroundPollFactory pollFactory,
            bool pollSlaves = false, int pollPeriodMs = 1000)
        {
            _logger = logProvider.GetLogger<TcpDeviceConnectionManager>();
            _devices = deviceConnectionInformation
                .Select(info => (info, new DeviceConnection(socketFactory.CreateSocket(), info, DeviceConnectionType.Wifi,
                    logProvider.GetLogger<DeviceConnection>())))
                .ToList();
            PollSlaves = pollSlaves;
            _poll = pollFactory.GetNewBackgroundPoll(pollPeriodMs, nameof(TcpDeviceConnectionManager));
            _poll.PollMethod = Poll;
            _poll.StartPolling();
        }

        public IDeviceConnection MainDeviceConnection => _devices[0].Connection;

        public bool PollSlaves { get; set; }

        public IList<IDeviceConnection> ConnectedDevices { get; private set; } = new List<IDeviceConnection>();

        public event EventHandler<IList<IDeviceConnection>> ConnectedDevicesUpdated;

        public void Dispose()
        {
            _poll.StopPolling();
            _devices.ForEach(d => d.Connection.Close());
        }

        private bool Poll()
        {
            for (var i = 0; i < _devices.Count; i++)
            {
                var (info, connection) = _devices[i];
                try
                {
                    if (i > 0 && !PollSlaves)
                        connection.Close();
                    else if (!connection.IsOpened)
                        connection.Open();
                    else if (DateTime.UtcNow - connection.LastReceived > info.Timeout)
                        connection.Close();
                    else
                        connection.RequestDeviceInformation();
                }
                catch (Exception e)
                {
                    _logger.Warn($"Polling {info.Address}:{info.Port} failed", e);
                }
            }

            var connected = _devices.Select(d => (IDeviceConnection)d.Connection).Where(c => c.ConnectionStatus).ToList();
            if (!connected.SequenceEqual(ConnectedDevices))
            {
                ConnectedDevices = connected;
                ConnectedDevicesUpdated?.Invoke(this, connected);
            }

            return true;
        }
    }
}
