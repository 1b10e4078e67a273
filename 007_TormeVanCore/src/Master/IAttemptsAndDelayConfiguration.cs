namespace TormeVan.Core.Master;

/// <summary>
/// Encapsulates retry and timing strategy for controller file operations.
/// Provides policy for how many times to retry and how long to delay between
/// retry attempts.
/// </summary>
public interface IAttemptsAndDelayConfiguration
{
    /// <summary>
    /// Number of attempts to check for parameter updates.
    /// </summary>
    int MaxParameterUpdateCheckAttempts { get; }

    /// <summary>
    /// Delay in milliseconds between parameter update checks.
    /// </summary>
    int ParameterUpdateCheckDelay { get; }

    /// <summary>
    /// Number of attempts at reading/writing/deleting transfers, unloads,
    /// restore points, etc..
    /// </summary>
    int MaxFileOperationAttempts { get; }

    /// <summary>
    /// Delay in milliseconds between failed read/write/delete/etc. attempts
    /// for operating with transfers, unloads, restore points, etc..
    /// </summary>
    int FailedFileOperationRetryDelay { get; }

    /// <summary>
    /// Delay in milliseconds to wait for the controller to write the UEFs into the EEPROM
    /// after it sends the ACK that the unloads/transfers were downloaded from the controller. If syvofen
    /// attempts to read the UEFs without this delay, it will get invalid or partial UEFs due to the fact that the controller
    /// is currently writing the UEFs to the eeprom.
    /// </summary>
    int UefDownloadDelay { get;  }
    
    /// <summary>
    /// The number of milliseconds to wait after initializing the Syvofen (the controller) before starting any operations.
    /// This is to ensure that the device has enough time to be properly initialized.
    /// </summary>
    int InitializedDelayMilliseconds { get; }
}
