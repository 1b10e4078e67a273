/*
 * Runs a caller-supplied PollMethod over and over on its own background thread, aiming to start a
 * cycle every PollPeriod milliseconds, while a repeating timer watches each cycle. Both stop
 * methods clear _keepGoing. The loop reads that flag under _threadLock at the top of each cycle,
 * then sets _stopped and ends. The timer runs from the start of a poll to the end of its sleep. If
 * a cycle outlasts the watchdog interval, the PollerTimeOutHandler is called once per interval
 * until that cycle ends.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Tools.Background
{
    /// <summary>
    /// Receives the poller whose cycle overran, the timer that fired and the timer's elapsed-event
    /// arguments.
    /// </summary>
    public delegate void PollerTimeOutHandler(IBackgroundPoll source, object timerObject, object ElapsedEventArgs);
    public class BackgroundMonitoredThreadPoll : IBackgroundMonitoredPoll
    {
        private bool _keepGoing;
        private bool _stopped = true;
        private Stopwatch _stopWatch;
        private Thread _thread;
        private readonly object _threadLock = new object();
        /// <summary>
        /// Because AutoReset is set, the callback repeats while one cycle stays stuck. For example,
        /// with a 500 ms interval, a poll hung for 1200 ms reports at about 500 and 1000 ms.
        /// </summary>
        private System.Timers.Timer _timer;
        private PollerTimeOutHandler _timeOutCallback;

        public BackgroundMonitoredThreadPoll(int sleepMs, string name, int watchdogTimeout, PollerTimeOutHandler e)
        {
            this.PollPeriod = sleepMs;
            this.Name = name;
            _timeOutCallback = e;
            _stopWatch = new Stopwatch();
            _timer = new System.Timers.Timer(watchdogTimeout);
            _timer.AutoReset = true;
            _timer.Elapsed += _timer_Elapsed;
        }

        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _timeOutCallback(this, sender, e);
        }

        public bool IsStopped => this._stopped;

        public string Name { get; private set; }

        public int PollPeriod { get; set; }

        public Func<bool> PollMethod { get; set; }

        /// <summary>
        /// Run the poller that will wake up every PollPeriod milliseconds
        /// </summary>
        public void StartPolling()
        {
            lock (this._threadLock)
            {
                // A thread already exists, so setting _keepGoing again cancels a stop that the
                // loop has not yet acted on, and no second thread is made.
                if (!_stopped)
                {
                    _keepGoing = true;
                    return;
                }
                _thread = new Thread(() =>
                {
                    while (true)
                    {
                        lock (this._threadLock)
                        {
                            // If PollMethod throws, the loop ends here after that cycle and the
                            // poller reports stopped.
                            if (!_keepGoing)
                            {
                                this._stopped = true;
                                return;
                            }
                        }
                        // The timer covers both the poll and the sleep after it, so a
                        // watchdogTimeout no larger than PollPeriod can fire on an ordinary cycle.
                        _timer.Start();
                        _stopWatch.Restart();
                        try
                        {
                            this.PollMethod();
                        }
                        catch (Exception)
                        {
                            _keepGoing = false;
                        }
                        _stopWatch.Stop();
                        // PollPeriod 100 with a 30 ms poll sleeps 70 ms. A 150 ms poll gives -50,
                        // so the next cycle starts at once.
                        var sleepms = this.PollPeriod - _stopWatch.ElapsedMilliseconds;
                        if (sleepms > 0)
                        {
                            Task.Delay((int)(sleepms)).Wait();
                        }
                        _timer.Stop();
                    }
                });
                _thread.IsBackground = true;
                _thread.Name = this.Name;
                _keepGoing = true;
                _stopped = false;
                _thread.Start();
            }
        }

        /// <summary>
        /// Stop the poller thread, blocking until method function has completed.
        /// </summary>
        public void StopPolling()
        {
            lock (this._threadLock)
            {
                _keepGoing = false;
            }
            while (!_stopped)
                Task.Delay(1).Wait();
            _timer.Stop();
        }

        /// <summary>
        /// Stop poller thread, execution will not block waiting for the polling
        /// method to return
        /// </summary>
        public void StopPollingNoWait()
        {
            lock (this._threadLock)
            {
                _keepGoing = false;
            }
            // Stopping the timer now means a poll still running when this is called no longer
            // reports timeouts.
            _timer.Stop();
        }

        public uint WatchDogInterval { 
            get { return (uint)this._timer.Interval; }
            set { this._timer.Interval = value; }
        }
    }
}
