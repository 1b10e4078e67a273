/*
 * Attaches a continuation that rethrows the task's AggregateException on the main thread if the
 * task faults. The original task is returned for chaining.
 */
namespace Velmezo.SD7.App.Maui;

public static class TaskThrowsExceptionOnMainThreadExtenstion
{
    public static Task ThrowsExceptionOnMainThread(this Task task)
    {
        task.ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (t.Exception is not null)
                    {
                        throw t.Exception;
                    }
                });
            }
        });

        return task;
    }
}
