/*
 * Hands out pollers by period and optional name; monitored ones also take a watchdog timeout and
 * the handler called when a cycle overruns it.
 */
namespace Common.Tools.Background
{
    public interface IBackgroundPollFactory
    {
        IBackgroundPoll GetNewBackgroundPoll(int miliseconds);
        IBackgroundPoll GetNewBackgroundPoll(int miliseconds, string name);
        IBackgroundPoll GetNewBackgroundMonitoredPoll(int miliseconds, string name, int watchdogTimeout, PollerTimeOutHandler e);
        IBackgroundPoll GetNewBackgroundTimeoutPoll(int milliseconds);
        IBackgroundPoll GetNewBackgroundTimeoutPoll(int milliseconds, string name);
    }
}
