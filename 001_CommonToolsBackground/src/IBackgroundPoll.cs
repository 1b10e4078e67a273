using System;

namespace Common.Tools.Background
{
    /// <summary>
    /// A recurring job whose PollMethod is called every PollPeriod milliseconds until one of the
    /// stop methods clears it.
    /// </summary>
    public interface IBackgroundPoll
    {
        /// <summary>
        /// Test the status of the thread.
        /// </summary>
        bool IsStopped { get; }
        string Name { get; }
        
        /// <summary>
        /// Amount of time to wait between poll methods.
        /// </summary>
        int PollPeriod { get; set; }
        
        /// <summary>
        /// The polling method.
        /// </summary>
        Func<bool> PollMethod { get; set; }

        void StartPolling();
        /// <summary>
        /// Blocks until the running call has returned.
        /// </summary>
        void StopPolling();
        /// <summary>
        /// Returns at once; the current call may still be running.
        /// </summary>
        void StopPollingNoWait();
    }
}
