using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Common.Tools.Background
{
	/// <summary>
	/// Continuously run a poller method on a job queue until signaled to stop
	/// </summary>
    public class BackgroundWorkerPoll : IBackgroundPoll
    {
		/// <summary>
		/// Runs PollMethod on the thread pool via Task.Run rather than on a dedicated thread, so no
		/// thread name is applied.
		/// </summary>
		private bool _keepGoing;
        private bool _stopped = true;
        private int _generation;
        private Stopwatch _stopWatch;
        private readonly object _threadLock = new object();

		/// <summary>
		/// Create a new polling object
		/// </summary>
		/// <param name="sleepMs">How many miliseconds to wait between polling</param>
        public BackgroundWorkerPoll(int sleepMs)
        {
            this.PollPeriod = sleepMs;
            this._stopWatch = new Stopwatch();
            this.Name = "Unnamed Poller";
        }

		/// <summary>
		/// Create a new polling object
		/// </summary>
		/// <param name="sleepMs">How many miliseconds to wait between polling</param>
		/// <param name="name">Name for the poller</param>
        public BackgroundWorkerPoll(int sleepMs, string name)
        {
            this.PollPeriod = sleepMs;
            this._stopWatch = new Stopwatch();
            this.Name = name;
        }

		/// <summary>
		/// Poll method should return true if desired to keeping polling 
		/// </summary>
        public Func<bool> PollMethod { get; set; }

		/// <summary>
		/// The poller will wait for the specific time before polling again
		/// </summary>
		public int PollPeriod { get; set; }

		/// <summary>
		/// Indicate the stop has completed
		/// </summary>
        public bool IsStopped => this._stopped;
		
		/// <summary>
		/// Name of this poller
		/// </summary>
        public string Name { get; private set; }

		/// <summary>
		/// Begin polling on a worker queue
		/// </summary>
		/// <remarks>
		/// This should really only be used in conjuction with BackgroundPollFactory
		/// </remarks>
        public async void StartPolling()
        {
            // Checked outside the lock, so two simultaneous calls can both start a loop.
            if (this._keepGoing)
                return;
            lock (this._threadLock)
			{
				this._keepGoing = true;
				this._generation++;
			}
            try
            {
                await Task.Run(this.Poll);
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0}: {1}", this.Name, ex);
            }
        }

        private async Task Poll()
        {
            int generation;
            lock (this._threadLock)
            {
                generation = this._generation;
            }
            try
            {
                // Set inside the task, so IsStopped stays true briefly after StartPolling returns.
                this._stopped = false;
                while (this._keepGoing && generation == this._generation)
                {
                    this._stopWatch.Restart();
                    this.PollMethod();
                    this._stopWatch.Stop();
                    long sleepms = this.PollPeriod - this._stopWatch.ElapsedMilliseconds;
                    if (sleepms > 0)
                    {
                        // Awaited delay frees the pool thread during the sleep instead of blocking
                        // it.
                        await Task.Delay((int)(sleepms));
                    }
                }
            }
            finally
            {
                // In finally, so a throwing PollMethod still marks the poller stopped and
                // StopPolling does not hang.
                if (generation == this._generation)
                    this._stopped = true;
            }
        }
		
		/// <summary>
		/// Sync stop of poller - will block until method returns
		/// </summary>
        public void StopPolling()
        {
            lock (this._threadLock)
			{
				this._keepGoing = false;
			}
            // Spins in 1 ms steps; returns only once the running call and its delay have finished.
            while (!this._stopped)
                Task.Delay(1).Wait();
        }

		/// <summary>
		/// Stop poller - non blocking execution will stop immediately, poller stop when method returns
		/// </summary>
        public void StopPollingNoWait()
        {
            lock (this._threadLock)
			{
				this._keepGoing = false;
			}
        }
	}
}
