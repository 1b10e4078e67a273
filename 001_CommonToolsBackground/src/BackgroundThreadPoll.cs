/*
 * Runs a caller-supplied PollMethod over and over on its own background thread, starting a new
 * cycle about every PollPeriod milliseconds. StartPolling builds and starts the thread once. Both
 * stop methods clear _keepGoing, which the loop checks under _threadLock at the top of each cycle
 * before setting _stopped and ending. An exception from PollMethod is traced with the poller's
 * name and polling goes on. PollMethod's return value is not used.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Tools.Background
{
    public class BackgroundThreadPoll : IBackgroundPoll
    {
        private bool _keepGoing;
        private bool _stopped = true;
        private Stopwatch _stopWatch;
        private Thread _thread;
        private readonly object _threadLock = new object();

        public BackgroundThreadPoll(int sleepMs, string name)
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
            lock (this._threadLock)
            {
                // A thread is already running, so setting _keepGoing again cancels a stop it has
                // not yet seen instead of starting a second thread.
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
                            if (!_keepGoing)
                            {
                                this._stopped = true;
                                return;
                            }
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
                        // Time spent in PollMethod counts against the period. PollPeriod 100 with
                        // an 80 ms poll sleeps 20 ms, and a poll longer than 100 ms gets no sleep.
                        var sleepms = this.PollPeriod - _stopWatch.ElapsedMilliseconds;
                        if (sleepms > 0)
                        {
                            Task.Delay((int)(sleepms)).Wait();
                        }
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
            // _stopped starts true, so this returns at once if polling never started; otherwise it
            // waits for the loop's next check.
            while(!_stopped)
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
