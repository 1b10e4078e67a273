/*
 * Runs work on the thread pool while holding a semaphore that the caller supplies, so all calls
 * sharing one semaphore run one at a time. The semaphore is released in a finally block, so a
 * delegate that throws cannot leave it held. In the synchronous-delegate variants, any exception
 * from the delegate reaches the caller after the release.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velmezo.SD7.App.Maui
{
    public static class Coordinator
    {
        public static async Task RunAction(SemaphoreSlim _lock, Action action)
        {
            await _lock.WaitAsync();
            try
            {
                await Task.Run(action);
            }
            finally
            {
                _lock.Release();
            }
        }

        public static async Task<T> RunFunction<T>(SemaphoreSlim _lock, Func<T> func, T retval = default)
        {
            // Only the exact Task type is rejected: with T as Task, the call would return the
            // inner task itself without awaiting it.
            if (typeof(T) == typeof(Task))
            {
                throw new ArgumentException("RunFunction cannot be called with a Task! Use RunTask instead!");
            }

            await _lock.WaitAsync();
            try
            {
                retval = await Task.Run(func);
            }
            finally
            {
                _lock.Release();
            }

            return retval;
        }

        /// <summary>
        /// Only a cancelled task is swallowed; other failures from funcTask reach the caller.
        /// The token only stops the work from starting.
        /// </summary>
        public static async Task RunTask(SemaphoreSlim _lock, Func<Task> funcTask, CancellationToken cancellationToken = default)
        {
            // The token is not passed to WaitAsync, so a cancelled caller still queues for the
            // lock.
            await _lock.WaitAsync();
            try
            {
                // try catch used to avoid possible task cancelled exception
                await Task.Run(async () =>
                {
                    await funcTask.Invoke();
                }, cancellationToken);
            }
            catch (TaskCanceledException) { }
            finally
            {
                _lock.Release();
            }
        }

        public static async Task<T> RunTask<T>(SemaphoreSlim _lock, Func<Task<T>> funcTask, T retval = default, CancellationToken cancellationToken = default)
        {
            await _lock.WaitAsync();
            try
            {
                retval = await Task.Run(async () => { return await funcTask.Invoke(); }, cancellationToken);
            }
            catch (TaskCanceledException) { }
            finally
            {
                _lock.Release();
            }

            // If the run is cancelled before it starts, the caller's retval comes back unchanged;
            // for example, passing -1 returns -1.
            return retval;
        }
    }
}
