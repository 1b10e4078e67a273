using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Tools.Background
{
    /// <summary>
    /// Sleeps before calling PollMethod, so the first call comes one PollPeriod after start.
    /// </summary>
    public class BackgroundTimeoutThreadPoll : IBackgroundPoll
    {
        private bool _keepGoing;
        private bool _stopped = true;
        private Stopwatch _stopWatch;
        private Thread _thread;
        private readonly object _threadLock = new object();

        public BackgroundTimeoutThreadPoll(int sleepMs, string name)
        {
            this.PollPeriod = sleepMs;
            this.Name = name;
            _stopWatch = new Stopwatch();
        }

        public string Name { get; private set; }

        public bool IsStopped => this._stopped;

        public int PollPeriod { get; set; }

        public Func<bool> PollMethod { get; set; }

        /// <summary>
        /// Run the poller that will wake up every PollPeriod milliseconds
        /// </summary>
        public void StartPolling()
        {
            // Check and clear _stopped under the lock, so only one of two quick calls starts a thread.
            lock (this._threadLock)
            {
                if (!_stopped)
                {
                    _keepGoing = true;
                    return;
                }
                _stopped = false;
            }
            _thread = new Thread(() =>
            {
                while (true)
                {
                    lock (this._threadLock)
                    {
                        if (!_keepGoing)
                        {
                            this._stopped = true;
                            return;
                        }
                    }
                    // On the first pass the stopwatch reads 0, giving a full PollPeriod delay;
                    // later passes subtract the previous call's time.
                    var sleepms = this.PollPeriod - _stopWatch.ElapsedMilliseconds;
                    if (sleepms > 0)
                    {
                        Task.Delay((int)(sleepms)).Wait();
                    }
                    _stopWatch.Restart();
                    try
                    {
                        this.PollMethod();
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("{0}: {1}", this.Name, ex);
                    }
                    _stopWatch.Stop();
                }
            });
            _thread.IsBackground = true;
            _thread.Name = this.Name;
            _keepGoing = true;
            _thread.Start();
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
        }
    }
}
