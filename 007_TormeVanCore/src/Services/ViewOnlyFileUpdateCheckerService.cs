/*
 * Polls the controller's directory listing every 10 seconds while the operation mode is View, and
 * raises ControllerFileUpdated when the timestamp of the farm info, transfers or newest numbered
 * unloads file changes. Mode changes start or stop the timer, and leaving View also clears the
 * stored timestamps. Each timestamp starts at DateTime.MinValue, so the first value seen after a
 * reset is kept only as a baseline; later changes raise the event.
 */
using Common.Logging;
using Common.Tools;
using TormeVan.Common.Enums;
using TormeVan.Core.FileIO;
using TormeVan.Core.ModeManager;
using System.Text.RegularExpressions;
using System.Timers;
using Timer = System.Timers.Timer;

namespace TormeVan.Core.Services;

public class ViewOnlyFileUpdateCheckerService : IViewOnlyFileUpdateCheckerService
{
    /// <summary>
    /// Order matters: CheckForOutOfDateFilesAsync identifies farm info, transfers and the legacy
    /// unloads file by positions 0, 1 and 3, while position 2 is a format pattern rather than a
    /// real file name.
    /// </summary>
    private readonly string[] FILES_TO_CHECK = ["farmInfo.bin", "transfers.bin", "unloads{0:000}.bin", "unloads.bin"];
    /// <summary>
    /// Sentinel meaning no baseline has been taken yet; the setters compare against it to decide
    /// whether to raise the event.
    /// </summary>
    private readonly DateTime RESET_DATE_TIME = DateTime.MinValue;
    private const int FILE_CHECK_PERIOD_MS = 10000;

    private DateTime _farmInfoTimestamp;
    private DateTime _transfersTimestamp;
    private DateTime _unloadsTimestamp;

    private ILog _logger;
    private IControllerFileIO _controllerFileIO;
    private IOperationModeManager _operationModeManager;

    /// <summary>
    /// Internal so tests can inspect it; Elapsed is raised on a thread-pool thread once per
    /// FILE_CHECK_PERIOD_MS.
    /// </summary>
    internal Timer _timer;

    public event EventHandler<ControllerFileToPull>? ControllerFileUpdated;

    public ViewOnlyFileUpdateCheckerService(ILogProvider logProvider, 
        IControllerFileIO controllerFileIO, IOperationModeManager operationModeManager)
    {
        _logger = logProvider.GetLogger<ViewOnlyFileUpdateCheckerService>();
        _controllerFileIO = controllerFileIO;
        _operationModeManager = operationModeManager;

        _timer = new Timer(FILE_CHECK_PERIOD_MS);
        _timer.Elapsed += Timer_Elapsed;

        // If the mode is already View at construction, SetPollingFromCurrentMode starts the timer
        // immediately.
        operationModeManager.PropertyChanged += OperationModeManager_PropertyChanged;
        ResetTimestamps();
        SetPollingFromCurrentMode();
    }

    /// <summary>
    /// Timer events return void, so this handler is async void; the first check runs one period
    /// after Start.
    /// </summary>
    private async void Timer_Elapsed(object? sender, ElapsedEventArgs e)
    {
        await CheckForOutOfDateFilesAsync();
    }

    private void OperationModeManager_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only CurrentMode changes affect polling, and other property notifications are ignored.
        if (e.PropertyName != nameof(OperationModeManager.CurrentMode)) 
            return;

        SetPollingFromCurrentMode();
    }

    private void SetPollingFromCurrentMode()
    {
        if (_operationModeManager.CurrentMode == ModeType.View)
        {
            if (!_timer.Enabled)
                _timer.Start();
        }
        else
        {
            if (_timer.Enabled)
                _timer.Stop();

            // Clearing here makes re-entering View take a fresh, silent baseline instead of
            // raising events for changes made while polling was off.
            ResetTimestamps();
        }
    }
    
    private void ResetTimestamps()
    {
        _farmInfoTimestamp = RESET_DATE_TIME;
        _unloadsTimestamp = RESET_DATE_TIME;
        _transfersTimestamp = RESET_DATE_TIME;
    }

    private async Task CheckForOutOfDateFilesAsync()
    {
        var controllerDirResponse = await _controllerFileIO.GetControllerDirectoryListing();
        // A null or empty listing leaves every timestamp unchanged for this tick.
        if (controllerDirResponse is null || !controllerDirResponse.Any())
            return;

        foreach (var checkFileName in FILES_TO_CHECK)
        {
            var remoteFileToCheck = controllerDirResponse?.FirstOrDefault(f => f.Name == checkFileName);
            if (remoteFileToCheck != null)
            {
                // A legacy unloads.bin only logs a warning and sets no timestamp.
                if (remoteFileToCheck.Name == FILES_TO_CHECK[0]) // farmInfo
                    FarmInfoTimestamp = remoteFileToCheck.Timestamp;
                else if (remoteFileToCheck.Name == FILES_TO_CHECK[1]) // transfers
                    TransfersTimestamp = remoteFileToCheck.Timestamp;
                else if (remoteFileToCheck.Name == FILES_TO_CHECK[3]) // unloads.bin (migrations)
                    _logger.Warn($"Legacy Unloads file found. Data migration not done.");
            }

            /* unloads{000}.bin: The newest unloads}.bin will have the most recent timestamp;
             * Find it in the list and update timestamp if found. Log message if not found.
             * If list is empty _unloadsTimestamp will remain unaltered. */
            else
            {
                // Every name without an exact match reaches this branch, including the unloads
                // pattern. The listing is sorted newest first, so the first name with unloads plus
                // digits, such as unloads007.bin, gives the latest timestamp.
                var newestUnloadsFile = controllerDirResponse?.OrderByDescending(f => f.Timestamp)
                                            .FirstOrDefault(f => Regex.IsMatch(f.Name, @"\b(unloads)(\d+)(.bin)"));
                if (newestUnloadsFile != null)
                    UnloadsTimestamp = newestUnloadsFile.Timestamp;
                else
                    _logger.Debug($"Could not update timestamp for {string.Format(checkFileName, 0)}");
            }
        }
    }

    /// <summary>
    /// Lets tests run the private check without waiting for the timer.
    /// </summary>
    internal async Task TEST_ACCESS_CheckForOutOfDateFilesAsync()
    {
        await CheckForOutOfDateFilesAsync();
    }

    public DateTime FarmInfoTimestamp
    {
        get => _farmInfoTimestamp;
        set
        {
            if (_farmInfoTimestamp != value)
            {
                // Example: after a reset, the first poll sees 10:00 and stores it silently; a
                // later poll that sees 10:05 logs the change and raises FarmInfo.
                bool wasEverSet = _farmInfoTimestamp != RESET_DATE_TIME;

                _farmInfoTimestamp = value;
                if (wasEverSet)
                {
                    _logger.Info($"[{nameof(FarmInfoTimestamp)} updated: {FarmInfoTimestamp}]");
                    ControllerFileUpdated?.Invoke(this, ControllerFileToPull.FarmInfo);
                }
            }
        }
    }

    public DateTime TransfersTimestamp
    {
        get => _transfersTimestamp;
        set
        {
            if (_transfersTimestamp != value)
            {
                // Uses the same baseline rule as FarmInfoTimestamp, raising Transfers only after
                // the first value.
                bool wasEverSet = _transfersTimestamp != RESET_DATE_TIME;

                _transfersTimestamp = value;
                if (wasEverSet)
                {
                    _logger.Info($"[{nameof(TransfersTimestamp)} updated: {TransfersTimestamp}]");
                    ControllerFileUpdated?.Invoke(this, ControllerFileToPull.Transfers);
                }
            }
        }
    }

    public DateTime UnloadsTimestamp
    {
        get => _unloadsTimestamp;
        set
        {
            if (_unloadsTimestamp != value)
            {
                // Uses the same baseline rule, and a newer numbered unloads file raises Unloads.
                bool wasEverSet = _unloadsTimestamp != RESET_DATE_TIME;

                _unloadsTimestamp = value;
                if (wasEverSet)
                {
                    _logger.Info($"[{nameof(UnloadsTimestamp)} updated: {UnloadsTimestamp}]");
                    ControllerFileUpdated?.Invoke(this, ControllerFileToPull.Unloads);
                }
            }
        }
    }
}
