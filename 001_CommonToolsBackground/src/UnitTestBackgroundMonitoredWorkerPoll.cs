/*
 * Lets tests drive a monitored poller directly. StartPolling runs PollMethod once, synchronously
 * on the caller's thread, the stop methods do nothing, and every property is a plain settable
 * value.
 */
using System;

namespace Common.Tools.Background
{
    public class UnitTestBackgroundMonitoredWorkerPoll : IBackgroundMonitoredPoll
    {
        public bool IsStopped { get; set; }

        public Func<bool> PollMethod { get; set; }

        public uint WatchDogInterval { get; set; }

        public string Name { get; set; }

        public int PollPeriod { get; set; }

        public void StartPolling()
        {
            this.PollMethod();
        }

        public void StopPolling()
        {
            return;
        }

        public void StopPollingNoWait()
        {
            return;
        }
    }
}
