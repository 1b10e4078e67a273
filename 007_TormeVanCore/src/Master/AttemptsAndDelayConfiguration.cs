namespace TormeVan.Core.Master;

/// <summary>
/// The retry counts and delays for controller file operations.
/// </summary>
public class AttemptsAndDelayConfiguration : IAttemptsAndDelayConfiguration
{
    public int MaxParameterUpdateCheckAttempts { get; set; } = 10;

    public int ParameterUpdateCheckDelay { get; set; } = 500;

    public int MaxFileOperationAttempts { get; set; } = 3;

    public int FailedFileOperationRetryDelay { get; set; } = 1000;

    public int UefDownloadDelay { get; set; } = 2000;

    public int InitializedDelayMilliseconds { get; set; } = 1000;
}
