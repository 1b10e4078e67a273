/*
 * Runs work on the thread pool while holding a caller-supplied SemaphoreSlim, so calls that share
 * one semaphore run one at a time, or up to its count. Each method waits for the semaphore, runs
 * the delegate through Task.Run, and releases the semaphore in a finally block. That way a
 * throwing delegate does not leave it held.
 */
using System.Reflection.Metadata;
using System.Threading;

namespace TormeVan.Common.Coordinator
{
    public static class Coordinator
    {
        public static async Task RunAction(SemaphoreSlim @lock, Action action)
        {
            await @lock.WaitAsync();
            try
            {
                await Task.Run(action);
                return;
            }
            finally
            {
                @lock.Release();
            }
        }

        public static async Task<T> RunFunction<T>(SemaphoreSlim _lock, Func<T> func, T retval = default)
        {
            // Rejects a T that is exactly Task. In that case Task.Run hands back the inner task
            // without awaiting it, so the lock would be released before that work finished;
            // RunTask awaits inside the lock instead.
            if (typeof(T) == typeof(Task))
            {
                throw new ArgumentException("RunFunction cannot be called with a Task! Use RunTask instead!");
            }

            await _lock.WaitAsync();
            try
            {
                retval = await Task.Run(func);
                return retval;
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// Only cancellation is swallowed; other exceptions propagate after the lock is released.
        /// </summary>
        public static async Task RunTask(SemaphoreSlim _lock, Func<Task> funcTask, CancellationToken cancellationToken = default)
        {
            await _lock.WaitAsync();
            try
            {
                // The token is checked only by Task.Run before the delegate starts. It is not
                // passed to the semaphore wait or to funcTask.
                await Task.Run(async () => { await funcTask(); }, cancellationToken);
                return;
            }
            catch (TaskCanceledException)
            {
                return;
            }
            finally
            {
                _lock.Release();
            }
        }

        public static async Task<T> RunTask<T>(SemaphoreSlim _lock, Func<Task<T>> funcTask, T retval = default,
            CancellationToken cancellationToken = default)
        {
            await _lock.WaitAsync();
            try
            {
                // On cancellation, retval keeps the caller's fallback, which is default(T) unless
                // one is given.
                retval = await Task.Run(async () => { return await funcTask(); }, cancellationToken);
            }
            catch (TaskCanceledException)
            {
            }
            finally
            {
                _lock.Release();
            }

            return retval;
        }
    }
}
