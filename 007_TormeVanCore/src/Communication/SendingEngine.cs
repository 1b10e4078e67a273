/*
 * Polls the device for parameter values on a background timer and forwards individual parameter
 * writes to the device. Every 300 ms the poller calls RateParameterReader, which picks a polling
 * priority. It then builds one read request for the standard containers and one for the extended
 * containers, each covering containers at that priority plus low-rate ones that ask for an update.
 * Setting Polling to true subscribes to the standard containers' write packets and starts the
 * poller, and setting it false reverses both. Parameters awaiting a set result are left out of
 * reads.
 */
using Common.Logging;
using Common.Tools;
using Common.Tools.Background;
using TormeVan.Common.Extensions;
using TormeVan.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Core.Communication
{
    public class SendingEngine : ISendingEngine
    {
        /// <summary>
        /// In normal mode the counter goes from 1 to 4 on the first four 300 ms ticks, each reading
        /// HighRate2. On the fifth tick it reaches 5, resets to 0 and reads HighRate1, so HighRate1
        /// is read every 1500 ms.
        /// </summary>
        private const int RATE_POLL_PERIOD_MS = 300;
        private const int LOW_RATE_POLL_ITERATION = 4;
        private int HIGH_RATE_COUNTER = 0;

        private readonly IBackgroundPoll _ratePoller;
        private IDeviceConnection _deviceConnection;
        private ILog _logger;

        private readonly IList<IPollingParameterContainer> _parameterContainers;
        private readonly IList<IPollingParameterContainer> _extendedParameterContainers;

        private readonly ParameterReadFormatter _readFormatter;
        private readonly ParameterExtendedReadFormatter _extendedReadFormatter;

        private bool _lowBandwidthMode = false;
        public event EventHandler<bool>? LowBandwidthModeUpdated;
        public bool LowBandwidthMode
        {
            get
            {
                return _lowBandwidthMode;
            }
            set
            {
                _lowBandwidthMode = value;
                // This is raised on every assignment, even when the value is unchanged.
                LowBandwidthModeUpdated?.Invoke(this, value);
            }
        }

        bool _polling = false;
        public bool Polling
        {
            get { return _polling; }
            set
            {
                if (_polling != value)
                {
                    _polling = value;
                }

                // The subscribe or unsubscribe and the poller start or stop below run on every
                // assignment, not only on a change.
                _logger.Info($@"{nameof(SendingEngine)} {nameof(Polling)} : {Polling}");

                if (Polling)
                {
                    SubscribeToSendEvents();
                    _ratePoller.StartPolling();
                }
                else
                {
                    UnsubscribeFromSendEvents();
                    _ratePoller.StopPolling();
                }
            }
        }

        public SendingEngine(ILogProvider logProvider, IDeviceConnection deviceConnection, MasterParameterContainer masterParameterContainer, IBackgroundPollFactory pollerFactory)
        {
            _readFormatter = new ParameterReadFormatter();
            // Both formatters are created once with address 0 and reused, and RequestParameters
            // re-initializes each with the connection address before every request.
            _readFormatter.CreatePacket(0);
            
            _extendedReadFormatter = new ParameterExtendedReadFormatter();
            _extendedReadFormatter.CreatePacket(0);

            _parameterContainers = masterParameterContainer.Containers;
            _extendedParameterContainers = masterParameterContainer.ExtendedContainers;

            _logger = logProvider.GetLogger<SendingEngine>();
            _deviceConnection = deviceConnection;
            _ratePoller = pollerFactory.GetNewBackgroundPoll(RATE_POLL_PERIOD_MS);
            _ratePoller.PollMethod = RateParameterReader;
        }

        internal bool RateParameterReader()
        {
            HIGH_RATE_COUNTER++;
            // In low-bandwidth mode only LowRate containers are read, and the counter keeps rising
            // without reset, so the first normal tick afterwards reads HighRate1 and resets it.
            if (LowBandwidthMode)
            {
                return ParameterReader(PollingPriority.LowRate);
            }
            else
            {
                if (HIGH_RATE_COUNTER <= LOW_RATE_POLL_ITERATION)
                {
                    return ParameterReader(PollingPriority.HighRate2);
                }

                HIGH_RATE_COUNTER = 0;
                return ParameterReader(PollingPriority.HighRate1);
            }
        }
        /// <summary>
        /// Serializes use of the shared formatters between overlapping poll calls.
        /// </summary>
        private object _requestLock = new();
        private void SubscribeToSendEvents()
        {
            foreach (var container in _parameterContainers)
            {
                // Removing the handler before adding it keeps a repeated Polling = true from
                // attaching the handler twice.
                container.ParameterReadyToSend -= OnParameterReadyToSend;
                container.ParameterReadyToSend += OnParameterReadyToSend;
            }
        }

        private void UnsubscribeFromSendEvents()
        {
            foreach (var container in _parameterContainers)
            {
                container.ParameterReadyToSend -= OnParameterReadyToSend;
            }
        }

        /// <summary>
        /// Sends on a pool thread. Null packets, or a missing or disconnected connection, drop the
        /// write without notice, and send errors are logged.
        /// </summary>
        private void OnParameterReadyToSend(object? sender, Packet sendPacket)
        {
            Task.Run(() =>
            {
                if (sendPacket != null)
                {
                    if (_deviceConnection?.ConnectionStatus ?? false)
                    {
                        try
                        {
                            _deviceConnection.Send(sendPacket);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error($@"Packet Send Exception: {ex}");
                        }
                    }
                }
            }).ThrowsExceptionOnMainThread();
        }

        internal bool ParameterReader(PollingPriority pollingPriority)
        {
            if (_deviceConnection != null)
            {
                try
                {
                    // An error in the standard request skips the extended one for this tick, and
                    // the method still returns true after logging.
                    RequestParameters(_readFormatter, _parameterContainers, pollingPriority);
                    RequestParameters(_extendedReadFormatter, _extendedParameterContainers, pollingPriority);
                }
                catch (Exception ex)
                {
                    _logger.Error("Error formatting parameter read request", ex);
                }
            }

            return true;
        }

        private void RequestParameters(IParameterReadFormatter formatter, IList<IPollingParameterContainer> containers, PollingPriority pollingPriority)
        {
            Packet? sendPacket = null;
            var somethingToSend = false;
            lock (_requestLock)
            {
                formatter.Initialize(_deviceConnection!.Address);

                foreach (var container in containers
                    .Where(c => ((c.PollingPriority == pollingPriority || c.PollingPriority == PollingPriority.LowRate) && c.RequestUpdate)))
                {
                    // Parameters with a write pending are left out until ParsingEngine sees their
                    // set result.
                    foreach (var parameter in container.Parameters.Where(p => !p.SetPending))
                    {
                        formatter.Add(parameter);
                        somethingToSend = true;
                    }
                }

                // The packet is completed even when empty, but it is sent only if a parameter was
                // added.
                formatter.CompletePacket();

                sendPacket = formatter.Packet;
            }

            if (somethingToSend && sendPacket != null)
            {
                // Sending happens outside the lock, after the packet reference has been taken.
                _deviceConnection?.Send(sendPacket);
            }
        }
    }
}
