/*
 * Lets tests drive a poller directly. StartPolling calls PollMethod once on the caller's thread
 * and ignores its result, the stop methods return at once, and IsStopped is whatever the test
 * sets.
 */
using System;

namespace Common.Tools.Background
{
    public class UnitTestBackgroundWorkerPoll : IBackgroundPoll
    {
        public bool IsStopped { get; set; }

        public string Name { get; set; }

        public int PollPeriod { get; set; }

        public Func<bool> PollMethod { get; set; }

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
