using System.Text.RegularExpressions;
using Common.Logging;
using Common.Tools;
using TormeVan.Core.FileIO;

namespace TormeVan.Core.Services
{
    /// <summary>
    /// Removes the controller's log files (debug, unload, weight, auger, drive and generic logs)
    /// from the controller.
    /// </summary>
    public class PurgeControllerLogFilesService : IPurgeControllerLogFilesService
    {
        private const string LogFileRegex = @"\b((debug_)(\d+)(.log)|(unload_|weight_|auger_|drive_|generic_)(\d+)(.dl))";
        private const int RetryAttempts = 3;
        private const int RetryDelayMs = 1000;

        private readonly ILog _logger;
        private readonly IControllerFileIO _controllerFileIO;

        public PurgeControllerLogFilesService(ILogProvider logProvider, IControllerFileIO controllerFileIO)
        {
            _logger = logProvider.GetLogger<PurgeControllerLogFilesService>();
            _controllerFileIO = controllerFileIO;
        }

        /// <summary>
        /// True when every log file listed on the controller was removed.
        /// </summary>
        public async Task<bool> Purge()
        {
            var listing = await _controllerFileIO.GetControllerDirectoryListing();
            var logFiles = listing.Select(f => f.Name).Where(name => Regex.IsMatch(name, LogFileRegex)).ToList();
            _logger.Info($"Purging {logFiles.Count} log files from the controller");
            var results = await _controllerFileIO.RemoveFilesFromControllerWithRetries(logFiles, RetryAttempts, RetryDelayMs);
            return results.All(r => r.ResultCode == ControllerFileOperationResult.Success);
        }
    }
}
