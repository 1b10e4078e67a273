/*
 * Sends and receives J1939 messages over NetMQ, each direction on its own background thread, and
 * watches both directions with a periodic poll. TxMessage puts messages on a concurrent queue and
 * signals an event; the Tx thread drains the queue through a push socket. The Rx thread owns a
 * subscriber socket filtered by PGN prefixes, stamps the time of each message and raises
 * J1939MessageReceived. The watchdog poll checks that time and the queue length and raises status
 * events on each change. _subLock keeps subscribe, receive and dispose on the subscriber from
 * overlapping.
 */
using Common.Tools;
using Common.Tools.Background;
using j1939PubSubClient.Common;
using NetMQ;
using NetMQ.Sockets;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace j1939PubSubClient
{
   
    public class j1939Client : Ij1939Client, IDisposable
    {
       
        const int WATCHDOGMSEC = 1000;
        const int WATCHDOG_POLLER_TIMEOUT = 3000;
        IBackgroundPoll _watchDogPoller;
        global::Common.Logging.ILog _log;
        
        NetMQ.Sockets.SubscriberSocket _subscriber;
        string _id;
        
        int _rxTimeoutSec;   
        private bool _subStatus = false;
        private readonly object _subLock = new object();

        public event EventHandler<J1939Message> J1939MessageReceived;
       
        public event EventHandler<bool> RxStatusChanged;
        public event EventHandler<bool> TxStatusChanged;
        public event EventHandler<bool> TxQueueStatusChanged;
        public event EventHandler TxRxWatchdogFailed;

        public bool RxStatus { get; private set; } = false;
        public bool TxStatus { get; private set; } = false;
        public bool TxQueueStatus { get; private set; } = false;


        private ConcurrentQueue<J1939Message> _txqueue;
        
        private uint _txQueueThreshold;

        uint[] _pgns;
        /// <summary>
        /// Starting at MaxValue makes the elapsed span negative until the first message arrives, so
        /// CheckLastRxMessage changes nothing and RxStatus keeps the true set in the constructor.
        /// </summary>
        DateTime _lastHeartBeat = DateTime.MaxValue;

        ManualResetEventSlim _txEnqueueEvent;
        bool _txContinue = true;

        public j1939Client(ILogProvider logProvider, IBackgroundPollFactory pollerFactory, string id, uint txQueueThreshold = 30, int rxTimeoutSec = 10)
        {
           
            _txQueueThreshold = txQueueThreshold;
            _rxTimeoutSec = rxTimeoutSec;
            _txqueue = new ConcurrentQueue<J1939Message>();
            _txEnqueueEvent = new ManualResetEventSlim();

            _log = logProvider.GetLogger<j1939Client>();

            // PollerTimeOutHandler is registered as the timeout callback of this monitored poll,
            // and CheckTxRxHealth becomes its poll method on the next line.
            _watchDogPoller = pollerFactory.GetNewBackgroundMonitoredPoll(WATCHDOGMSEC, "j1939RxWatchdog", WATCHDOG_POLLER_TIMEOUT, PollerTimeOutHandler);

            _watchDogPoller.PollMethod = CheckTxRxHealth;
            this._id = id;
            TxQueueStatus = true;
            RxStatus = true;

            StallWatchdog = false;

        }


       


        private void PollerTimeOutHandler(IBackgroundPoll source, object timerObject, object ElapsedEventArgs)
        {
            TxRxWatchdogFailed?.Invoke(this, EventArgs.Empty);
        }

        public bool Connect(string txConnection, string subConnection)

        {
          
            // Both loops start on their own threads, so Connect returns true without waiting for
            // either socket to connect.
            TxTask(txConnection);

            CheckForRxMessageTask(subConnection);

            _watchDogPoller.StartPolling();
            return true;
        }

        private void TxTask(string txConnection)
        {
            Thread txThread = new Thread(new ThreadStart(() => {

                using (PushSocket _pusher = new PushSocket())
                {
                    // The high watermark is set to the same threshold that CheckTxQueue uses for
                    // its queue-overload status.
                    _pusher.Options.SendHighWatermark = (int)_txQueueThreshold;
                    _pusher.Connect(txConnection);

                    while (_txContinue)
                    {

                        J1939Message result;
                        if (_txqueue.TryDequeue(out result))
                        {
                            // TrySendFrame returns false when the frame can't be queued right
                            // away, so TxStatus follows the result of the latest send. TxStatus
                            // starts false, so the first successful send raises
                            // TxStatusChanged(true).
                            bool newStatus = _pusher.TrySendFrame(J1939Message.J1939MessageToBytes(result), false);
                            if (TxStatus != newStatus)
                            {
                                TxStatus = newStatus;
                                TxStatusChanged?.Invoke(this, TxStatus);
                                _log.WarnFormat("J1939 TxStatus Changed {0}", TxStatus);
                            }
                        }
                        else
                        {
                            // The 100 ms timeout bounds the wait even when a Set from TxMessage
                            // lands just before this Reset. It also lets the loop see _txContinue
                            // turn false.
                            _txEnqueueEvent.Reset();
                            _txEnqueueEvent.Wait(100);
                        }

                    }
                }

                // This line is reached whenever the loop ends, including after Dispose clears
                // _txContinue.
                _log.ErrorFormat("Tx fail {0}", txConnection);


            }
            ))
            { IsBackground = true, Name = "J1939 Tx" };
            txThread.Start();
        }

        public void SubscribeToPGNs(uint[] pgns)
        {
            lock (_subLock)
            {
                _pgns = pgns;
                // If the Rx thread has not yet created the subscriber, Subscribe returns early.
                // The stored PGNs are then applied when that thread starts.
                Subscribe();
            }
        }

        private void Subscribe()
        {
            if (_subscriber == null || _pgns == null)
                return;

            foreach (var pgn in _pgns)
            {
                _log.InfoFormat("subscribing 0x{0:X}", pgn);
                // The filter is the 4-byte BitConverter form of the PGN in machine byte order. It
                // is matched as a prefix of each message's first frame.
                _subscriber.Subscribe(BitConverter.GetBytes(pgn));
            }
        }

        public void UnSubscribeToPGNs(uint[] pgns)
        {
            lock (_subLock)
            {
                foreach (var pgn in pgns)
                {
                   
                    _subscriber.Unsubscribe(BitConverter.GetBytes(pgn));
                }
            }
        }



        private void CheckForRxMessageTask(string subConnection)
        {
            Thread thread = new Thread(new ThreadStart(() => {
                using (NetMQ.Sockets.SubscriberSocket subscriber = new NetMQ.Sockets.SubscriberSocket(subConnection))
                {
                    lock (_subLock)
                    {
                        _subscriber = subscriber;
                        // This topic is always subscribed, in addition to the stored PGN list.
                        _subscriber.Subscribe(BitConverter.GetBytes(0x10000u));
                        Subscribe();
                        _subStatus = true;
                    }
                    while (_subStatus)
                    {
                        List<byte[]> msg = null;
                        bool received = false;
                        try
                        {
                            lock (_subLock)
                            {
                                // Dispose clears _subStatus before taking the lock, so this check
                                // keeps the loop from receiving on a socket that has already been
                                // disposed.
                                if (!_subStatus)
                                    break;
                                // The lock is held for at most the 100 ms receive timeout, so
                                // SubscribeToPGNs and Dispose wait no longer than that. Up to two
                                // frames are read: the topic, then the payload.
                                received = _subscriber.TryReceiveMultipartBytes(TimeSpan.FromMilliseconds(100), ref msg, 2);
                            }
                        }
                        catch (NetMQ.TerminatingException)
                        {
                            // NetMQConfig.Cleanup in Dispose can end the context while a receive
                            // is pending.
                            break;
                        }
                        if (!received)
                            continue;
                        if (msg == null)
                            break;


                        // Written on the Rx thread and read by the watchdog poll in
                        // CheckLastRxMessage.
                        _lastHeartBeat = DateTime.Now;

                        J1939MessageReceived?.Invoke(this, J1939Message.BytesToJ1939Message(msg[1]));
                    }

                    _log.ErrorFormat("Sub fail {0} error ", subConnection);
                }
            }
            ))
            { IsBackground = true, Name = "J1939 Rx" };
            thread.Start();
        }

        internal bool StallWatchdog { get; set; }

        public bool CheckTxRxHealth()
        {
            CheckLastRxMessage();
            CheckTxQueue();


            // While StallWatchdog is set, the poll method does not return.
            while (StallWatchdog)
            {
                Task.Delay(100).Wait();
            }

            return true;
        }


        private void CheckLastRxMessage()
        {
            TimeSpan span = DateTime.Now.Subtract(_lastHeartBeat);

            if (span.TotalSeconds > _rxTimeoutSec)
            {
                // With a 10 s timeout and the last message 12 s ago, a true RxStatus turns false
                // once. Once the Rx loop has ended (_subStatus false), the false status is raised
                // again on every poll.
                if (RxStatus || !_subStatus)
                {
                    RxStatus = false;
                    RxStatusChanged?.Invoke(this, RxStatus);
                    _log.WarnFormat("J1939 Rx status:{0}, subStatus:{1}", RxStatus, _subStatus);
                }

            }
            else
            {
                // The >= 0 check skips the negative span left by the initial MaxValue heartbeat.
                if (span.TotalSeconds < _rxTimeoutSec && span.TotalSeconds >= 0 && !RxStatus)
                {
                    RxStatus = true;
                    RxStatusChanged?.Invoke(this, RxStatus);
                    _log.Warn("J1939 Rx status Online");
                }

            }
        }
        
        private void CheckTxQueue()
        {
            // With the default threshold of 30, a count of 31 clears TxQueueStatus and a count of
            // 30 or less restores it. Each transition raises one event.
            if (_txqueue.Count > _txQueueThreshold && TxQueueStatus)
            {
                TxQueueStatus = false;
                TxQueueStatusChanged?.Invoke(this, TxQueueStatus);

                _log.WarnFormat("J1939 Tx queue overload {0}", _txqueue.Count);
            }
            else
            {
                if (_txqueue.Count <= _txQueueThreshold && !TxQueueStatus)
                {
                    TxQueueStatus = true;
                    TxQueueStatusChanged?.Invoke(this, TxQueueStatus);

                    _log.InfoFormat("J1939 Tx queue overload cleared {0}", _txqueue.Count);

                }
            }

        }
        
        public bool TxMessage(J1939Message msg)
        {
            // The queue has no bound and this never blocks; overload shows only through
            // TxQueueStatus.
            _txqueue.Enqueue(msg);
            _txEnqueueEvent.Set();
            return true;
        }

        public void Dispose()
        {
            // The flags are cleared first so both loops exit. The subscriber is then disposed
            // under the lock, so it can't be freed in the middle of a receive.
            _txContinue = false;
            _subStatus = false;
            lock (_subLock)
            {
                _subscriber?.Dispose();
            }
            _watchDogPoller.StopPollingNoWait();

            // Cleanup with block set to true waits for NetMQ's global context to terminate. That
            // affects every NetMQ socket in the process.
            NetMQConfig.Cleanup( true);
        }
    }
}
