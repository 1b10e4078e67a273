namespace TormeVan.Parameters.Common;

/// <summary>
/// The priority is what a parameter container uses when requesting updates or being requested to update.
/// </summary>
public enum PollingPriority
{
    /// <summary>
    /// This should only be used if a Container was loaded from disk.
    /// </summary>
    None,

    /// <summary>
    /// This is for containers that can be called as needed, but dont need a lot of upates.
    /// </summary>
    Low,

    /// <summary>
    /// This is for containers that need a lot of updates.
    /// </summary>
    High,

    /// <summary>
    /// This is for containers that need constant updates, the interval of priority levels is bypassed for this.
    /// </summary>
    Always,

    // The names the app's poller (SendingEngine) reads by: LowRate is read on every tick, also in
    // low-bandwidth mode; HighRate2 on four ticks of five; HighRate1 on the fifth.
    LowRate = Always,
    HighRate2 = High,
    HighRate1 = Low,
}
