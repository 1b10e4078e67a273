/*
 * Exercises the poll kinds that the two factories hand out: thread, timeout and monitored polls
 * from BackgroundThreadPollFactory, and the worker poll from BackgroundPollFactory. Each test sets
 * PollMethod before StartPolling, counts calls with Interlocked because the method runs off the
 * test thread, lets wall-clock time pass, and then calls StopPolling. Timing bounds are kept loose
 * so scheduler slack does not fail them.
 */
using Common.Tools.Background;
using Xunit;

namespace FarmControllers.Tests;

public class BackgroundPollTests
{
    [Fact]
    public void ThreadPoll_RunsOnItsPeriod_AndStopsWhenAsked()
    {
        var poll = new BackgroundThreadPollFactory().GetNewBackgroundPoll(50, "test");
        int calls = 0;
        poll.PollMethod = () => { Interlocked.Increment(ref calls); return true; };
        poll.StartPolling();
        Thread.Sleep(500);
        poll.StopPolling();
        int atStop = calls;
        // At a 50 ms period, 500 ms gives about ten calls; the range 4 to 12 allows for a late
        // start and timer slack.
        Assert.InRange(atStop, 4, 12);
        Thread.Sleep(200);
        // No call may land after StopPolling returns, checked over four more periods.
        Assert.Equal(atStop, calls);
    }

    [Fact]
    public void TimeoutPoll_WaitsOnePeriodBeforeTheFirstCall()
    {
        var poll = new BackgroundThreadPollFactory().GetNewBackgroundTimeoutPoll(300);
        int calls = 0;
        poll.PollMethod = () => { Interlocked.Increment(ref calls); return true; };
        poll.StartPolling();
        Thread.Sleep(150);
        // 150 ms is half of the 300 ms period, so no call may have happened yet; by 450 ms at
        // least one must have.
        Assert.Equal(0, calls);
        Thread.Sleep(300);
        poll.StopPolling();
        Assert.True(calls >= 1);
    }

    [Fact]
    public void MonitoredPoll_CallsTimeoutHandler_OnlyWhenTheMethodHangs()
    {
        int timeouts = 0;
        bool hang = false;
        var poll = new BackgroundThreadPollFactory().GetNewBackgroundMonitoredPoll(20, "monitored", 300,
            (source, timer, args) => Interlocked.Increment(ref timeouts));
        poll.PollMethod = () => { if (hang) Thread.Sleep(700); return true; };
        poll.StartPolling();
        Thread.Sleep(500);
        // Calls return at once here, well inside the 300 ms timeout, so the handler must not have
        // fired.
        Assert.Equal(0, timeouts);
        hang = true;
        // Each hanging call sleeps 700 ms, more than twice the 300 ms timeout, which must raise
        // the handler at least once.
        Thread.Sleep(700);
        hang = false;
        poll.StopPolling();
        Assert.True(timeouts >= 1);
    }

    [Fact]
    public void ThrowingPollMethod_LeavesTheProcessUp_AndEveryPollStoppable()
    {
        // The thread poll traces the throw and keeps polling.
        var poll = new BackgroundThreadPollFactory().GetNewBackgroundPoll(20, "throws");
        int calls = 0;
        poll.PollMethod = () => { if (Interlocked.Increment(ref calls) == 1) throw new InvalidOperationException(); return true; };
        poll.StartPolling();
        // Reaching three calls proves the poll kept running after the first call threw.
        Assert.True(SpinWait.SpinUntil(() => calls >= 3, 3000));
        poll.StopPolling();

        // The monitored poll and the worker poll report stopped after the throw.
        foreach (var stopping in new[] {
            new BackgroundThreadPollFactory().GetNewBackgroundMonitoredPoll(20, "monitored", 300, (_, _, _) => { }),
            new BackgroundPollFactory().GetNewBackgroundPoll(30) })
        {
            bool called = false;
            stopping.PollMethod = () => { called = true; throw new InvalidOperationException(); };
            stopping.StartPolling();
            // These two kinds must report IsStopped after the throw, and StopPolling is still
            // called on them afterwards.
            Assert.True(SpinWait.SpinUntil(() => called && stopping.IsStopped, 3000));
            stopping.StopPolling();
        }
    }

    [Fact]
    public void WorkerPoll_RunsUntilStopped_AndTaskFactoryRefusesMonitoring()
    {
        var factory = new BackgroundPollFactory();
        var poll = factory.GetNewBackgroundPoll(30);
        int calls = 0;
        poll.PollMethod = () => { Interlocked.Increment(ref calls); return true; };
        poll.StartPolling();
        Assert.True(SpinWait.SpinUntil(() => calls >= 3, 3000));
        poll.StopPolling();
        int atStop = calls;
        Thread.Sleep(150);
        Assert.Equal(atStop, calls);
        // BackgroundPollFactory has no monitored kind, so asking it for one throws
        // NotImplementedException.
        Assert.Throws<NotImplementedException>(() => factory.GetNewBackgroundMonitoredPoll(10, "x", 10, null));
    }
}
