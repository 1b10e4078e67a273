/*
 * Polls the device for parameter values and forwards locally set parameters to it. While Polling
 * is true, a background poll fires every 300 ms, and each tick builds one read-request packet from
 * the containers that match the tick's priority and request updates. Parameters with a pending set
 * are skipped. Also while polling, each container's ParameterReadyToSend event is handled by
 * sending that packet on a background task and retrying until it is accepted. Setting Polling to
 * false stops the poller and detaches those handlers.
 */
using Common.Tools.Background;
using Velmezo.SD7.Parameters.Common;
using RenviRio.Communication;
using RenviRio.Protocol;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Velmezo.SD7.App.Maui;

public class SendingEngine : ISendingEngine
{
    /// <summary>
    /// Period of the background poll, and also the wait between send retries in
    /// OnParameterReadyToSend.
    /// </summary>
    private const int RATE_POLL_PERIOD_MS = 300;
    private const int LOW_RATE_POLL_ITERATION = 4;
    private readonly IBackgroundPoll _ratePoller;
    private readonly IList<IPollingParameterContainer> _parameterContainers;
    private readonly ParameterReadFormatter? _readFormatter;
    private readonly ParameterExtendedReadFormatter? _extendedReadFormatter;
    private IDeviceConnection? _deviceConnection;
    /// <summary>
    /// Counts ticks since the last low-priority read; RateParameterReader advances and resets it.
    /// </summary>
    private int HIGH_RATE_COUNTER;
    private ILogger _logger;
    private bool _polling;

    private object _requestLock = new object();

    public SendingEngine(IServiceProvider provider, ILogger<SendingEngine> logger)
    {
        _readFormatter = new ParameterReadFormatter();
        // The same formatter instance serves every tick. RequestParameters calls Initialize with
        // the device address before each fill.
        _readFormatter.CreatePacket(0x00);

        _extendedReadFormatter = new ParameterExtendedReadFormatter();
        _extendedReadFormatter.CreatePacket(0x00);

        _parameterContainers =  provider.GetService<MasterParameterContainer>().Containers;

        _logger = logger;

        _deviceConnection = provider.GetService<IDeviceConnection>();

        _ratePoller = provider.GetService<IBackgroundPollFactory>().GetNewBackgroundPoll(RATE_POLL_PERIOD_MS);
        _ratePoller.PollMethod = RateParameterReader;

        _logger.LogInformation("this is a test log from sending engine");

    }

    /// <summary>
    /// Ticks 1 to 4 read High containers, then tick 5 reads Low and resets the counter. With 300 ms
    /// ticks, low-priority parameters are read about every 1.5 s. Containers marked Both are read
    /// on every tick.
    /// </summary>
    internal bool RateParameterReader()
    {
        HIGH_RATE_COUNTER++;

        if(HIGH_RATE_COUNTER <= LOW_RATE_POLL_ITERATION)
        {
            _logger.LogInformation("RateParameterReader high rate counter less than or equal to low rate poll iteration");
            return ParameterReader(PollingPriority.High);
        }

        _logger.LogInformation("RateParameterReader low rate poll priority");
        HIGH_RATE_COUNTER = 0;
        return ParameterReader(PollingPriority.Low);
    }

    public bool Polling
    {
        get
        {
            return _polling;
        }

        // The start or stop branch below runs on every assignment, even when the value is
        // unchanged.
        set
        {
            if (_polling != value)
            {
                _polling = value;

            }

            _logger.LogInformation($"{nameof(SendingEngine)} {nameof(Polling)} : {Polling}");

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

    private void SubscribeToSendEvents()
    {
        foreach (IPollingParameterContainer container in _parameterContainers)
        {
            // Removing before adding keeps exactly one handler per container, even when Polling is
            // set to true repeatedly.
            container.ParameterReadyToSend -= OnParameterReadyToSend;
            container.ParameterReadyToSend += OnParameterReadyToSend;
        }
    }

    private void UnsubscribeFromSendEvents()
    {
        foreach (IPollingParameterContainer container in _parameterContainers)
        {
            container.ParameterReadyToSend -= OnParameterReadyToSend;
        }
    }

    /// <summary>
    /// Sends on a thread-pool task so the raising container is not blocked. Retries wait one poll
    /// period and end when Send returns true or throws, or the connection drops.
    /// </summary>
    private void OnParameterReadyToSend(object? sender, Packet sendPacket)
    {
        Task.Run(() =>
        {
            if (sendPacket != null)
            {
                // A null connection counts as disconnected, so the packet is dropped with no send
                // and no retry.
                if (_deviceConnection?.ConnectionStatus ?? false)
                {
                    try
                    {
                        var sentResult = false;

                        _logger.LogInformation($"Sending Parameter {sendPacket.Type}");

                        sentResult = _deviceConnection.Send(sendPacket);

                        while (sentResult == false && _deviceConnection.ConnectionStatus)
                        {
                            Thread.Sleep(RATE_POLL_PERIOD_MS);
                            _logger.LogInformation($"Retry Sending Parameter {sendPacket.Type}");
                            sentResult = _deviceConnection.Send(sendPacket);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError($"Packet Send Exception: {ex}");
                    }
                }
            }
        }).ThrowsExceptionOnMainThread();
    }

    /// <summary>
    /// Returns true whether formatting succeeds, throws or no connection exists. Formatting errors
    /// are logged and not rethrown.
    /// </summary>
    internal bool ParameterReader(PollingPriority pollingPriority)
    {
        _logger.LogInformation("ParameterReader started.");
        if (_deviceConnection is not null)
        {
            _logger.LogInformation("device connection is not null");
            try
            {
                RequestParameters(_readFormatter, _parameterContainers, pollingPriority);
            }
            catch (Exception e)
            {
                _logger.LogError("Error formatting parameter read request: {}", e);
            }
        }
        else
        {
            _logger.LogInformation("device connection is null");
        }

        return true;
    }

    private void RequestParameters(IParameterReadFormatter formatter, IList<IPollingParameterContainer> containers, PollingPriority pollingPriority)
    {
        _logger.LogInformation("Sending Engine RequestParameters started");
        Packet? sendPacket = null;
        var sendPacket3 = false;

        // The lock serializes use of the shared formatter across ticks; the send itself happens
        // outside the lock.
        lock (_requestLock)
        {
            // Callers must ensure _deviceConnection is not null; ParameterReader checks this
            // before calling.
            formatter.Initialize(_deviceConnection.Address);

            // Request relevant parameters.
            foreach (IPollingParameterContainer container in containers
                .Where(c => (c.PollingPriority == pollingPriority || c.PollingPriority == PollingPriority.Both) && c.RequestUpdate))
            {
                // Parameters with a pending set are left out of the read until ParsingEngine
                // clears SetPending on their set result.
                foreach (ControllerParameter param in container.Parameters.Where(p => !p.SetPending))
                {
                    formatter.Add(param);
                    sendPacket3 = true;
                }
            }

            formatter.CompletePacket();
            sendPacket = formatter.Packet;
        }

        // Exit if no parameters are found.
        if (sendPacket3 && sendPacket != null)
        {
            _logger.LogInformation("Sending Engine RequestParameters send request packet " + sendPacket.ToString());
            _deviceConnection.Send(sendPacket);
        }
    }
}
