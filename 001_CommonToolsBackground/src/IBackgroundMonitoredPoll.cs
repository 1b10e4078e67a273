/*
 * Adds a watchdog interval, in milliseconds, to a background poller.
 */
namespace Common.Tools.Background
{
    public interface IBackgroundMonitoredPoll : IBackgroundPoll
    {
        uint WatchDogInterval { get; set;}
    }
}
