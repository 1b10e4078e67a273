namespace Velmezo.SD7.Parameters.Common
{
    /// <summary>
    /// Polling ranks in ascending order: None is never polled and Always is polled every cycle.
    /// Comparisons may rely on the numeric order.
    /// </summary>
    public enum PollingPriority
    {
        None = 0,
        Low = 1,
        High = 2,
        Always = 3,

        /// <summary>
        /// The name the app's poller uses for Always: read at the high and at the low rate.
        /// </summary>
        Both = Always,
    }
}
