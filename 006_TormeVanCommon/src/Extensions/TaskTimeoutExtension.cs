/*
 * Gives a task a deadline by cancelling the caller's token source when the delay wins the race.
 */
using System;
using System.Threading.Tasks;

namespace TormeVan.Common.Extensions
{
    public static class TaskTimeoutExtension
    {
        public static async Task<TResult> TimeoutAfter<TResult>(
            this Task<TResult> task, TimeSpan timeout, CancellationTokenSource taskCancellationTokenSource)
        {
            using (var timeoutCancellationTokenSource = new CancellationTokenSource())
            {
                if (await Task.WhenAny(task, Task.Delay(timeout, timeoutCancellationTokenSource.Token)) == task)
                {
                    timeoutCancellationTokenSource.Cancel();
                    return await task;
                }
                else
                {
                    taskCancellationTokenSource.Cancel(); // cancel the task b/c its taking too long!
                    // Still awaits the task, so this returns only when the task ends. For example,
                    // a task that takes 8 s under a 5 s timeout and ignores its token still
                    // returns its result after 8 s.
                    return await task;
                }
            }
        }
    }
}
