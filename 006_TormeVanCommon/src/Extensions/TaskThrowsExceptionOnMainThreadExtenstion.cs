/*
 * Makes a faulted task's exception surface again on the main thread.
 */
using Microsoft.Maui.ApplicationModel;
using System;
using System.Threading.Tasks;

namespace TormeVan.Common.Extensions
{
    public static class TaskThrowsExceptionOnMainThreadExtenstion
    {
        public static Task ThrowsExceptionOnMainThread(this Task task){
            task.ContinueWith((t) =>
            {
                if (t.IsFaulted)
                {
                    // Rethrows the whole AggregateException on the main thread. The original task
                    // is still returned, so awaiting it also sees the fault.
                    MainThread.BeginInvokeOnMainThread(new Action(() => { throw t.Exception; }));
                }
            });
            return task;
        }
    }
}
