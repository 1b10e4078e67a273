/*
 * Builds the thread-based pollers behind IBackgroundPollFactory; the overloads without a name give
 * their threads a fixed default name. GetNewBackgroundMonitoredPoll returns a
 * BackgroundMonitoredThreadPoll typed as IBackgroundPoll, so a caller must cast to
 * IBackgroundMonitoredPoll to read or change WatchDogInterval.
 */
namespace Common.Tools.Background
{
    public class BackgroundThreadPollFactory : IBackgroundPollFactory
    {
        public IBackgroundPoll GetNewBackgroundPoll(int miliseconds)
        {
            return new BackgroundThreadPoll(miliseconds, "Unnamed_BackgroundThreadPoll");
        }

        public IBackgroundPoll GetNewBackgroundPoll(int miliseconds, string name)
        {
            return new BackgroundThreadPoll(miliseconds, name);
        }

        public IBackgroundPoll GetNewBackgroundMonitoredPoll(int miliseconds, string name, int watchdogTimeout, PollerTimeOutHandler e)
        {
            return new BackgroundMonitoredThreadPoll(miliseconds, name, watchdogTimeout, e);
        }

        public IBackgroundPoll GetNewBackgroundTimeoutPoll(int milliseconds)
        {
            return new BackgroundTimeoutThreadPoll(milliseconds, "Unnamed_BackgroundTimeoutThreadPoll");
        }

        public IBackgroundPoll GetNewBackgroundTimeoutPoll(int milliseconds, string name)
        {
            return new BackgroundTimeoutThreadPoll(milliseconds, name);
        }
    }
}
