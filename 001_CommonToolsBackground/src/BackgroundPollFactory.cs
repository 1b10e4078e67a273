/*
 * Supplies pollers through IBackgroundPollFactory, but only the one-argument GetNewBackgroundPoll
 * works, returning a BackgroundWorkerPoll named "Unnamed Poller". The named, monitored and timeout
 * overloads throw NotImplementedException, and their messages point callers to
 * BackgroundThreadPollFactory.
 */
using System;

namespace Common.Tools.Background
{
    public class BackgroundPollFactory : IBackgroundPollFactory
    {
        /// <summary>
        /// The period passes straight through as the new poller's PollPeriod.
        /// </summary>
        public IBackgroundPoll GetNewBackgroundPoll(int miliseconds)
        {
            return new BackgroundWorkerPoll(miliseconds);
        }

        public IBackgroundPoll GetNewBackgroundPoll(int miliseconds, string name)
        {
            throw new NotImplementedException("Tasks dont support naming");
        }

        public IBackgroundPoll GetNewBackgroundMonitoredPoll(int miliseconds, string name, int watchdogTimeout, PollerTimeOutHandler e)
        {
           throw new NotImplementedException("Tasks do not support monitoring - use BackgroundThreadPollFactory instead");
        }

        public IBackgroundPoll GetNewBackgroundTimeoutPoll(int milliseconds)
        {
            throw new NotImplementedException("Not supported - use BackgroundThreadPollFactory instead");
        }

        public IBackgroundPoll GetNewBackgroundTimeoutPoll(int milliseconds, string name)
        {
            throw new NotImplementedException("Not supported - use BackgroundThreadPollFactory instead");
        }
    }
}
