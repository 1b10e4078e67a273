/*
 * Handles the app's file moves to and from the controller as one service. Each public operation
 * wraps a private single attempt (PullFile, PushStream or RemoveFile) in WithRetries, and the list
 * forms run those one file after another, returning one result per file in order. Every
 * file-service call goes through its own Coordinator.RunTask with ControllerOperationLock, so a
 * pull or a remove makes two such calls: one for the listing and one for the read or removal.
 * ToResult folds the file service's codes into Success, Cancelled or Failed, and only Failed leads
 * to another attempt.
 */
using Common.Logging;
using Common.Tools;
using RenviRio.FileOperations;
using RenviRio.FileOperations.Common;

namespace Velmezo.SD7.App.Maui
{
    /// <summary>
    /// Moves files between the phone's folders and the controller through the file service, one
    /// controller call at a time. A pull or remove first looks the file up in a fresh listing (exact
    /// name); pulled files are saved as they come, with any CRC they carry, which the caller strips
    /// (crcPosition tells where it sits). The retrying forms retry only a Failed result, waiting
    /// the delay between attempts, and always make one attempt.
    /// </summary>
    public class ControllerFileIO : IControllerFileIO
    {
        // One controller call at a time for this app (the file IO is a singleton).
        private readonly SemaphoreSlim ControllerOperationLock = new SemaphoreSlim(1, 1);
        private readonly IFileService _fileService;
        private readonly ILocalFileIO _localFileIO;
        private readonly ILog _logger;

        public ControllerFileIO(ILogProvider logProvider, IFileService fileService, ILocalFileIO localFileIO)
        {
            _logger = logProvider.GetLogger<ControllerFileIO>();
            _fileService = fileService;
            _localFileIO = localFileIO;
        }

        /// <summary>
        /// Raised at the end of every pull attempt, including each retry and a file missing from
        /// the listing, so one file can be reported more than once.
        /// </summary>
        public event EventHandler<ControllerFilePulledEventArgs> ControllerFilePulled;

        /// <summary>
        /// Raised only by the multi-file pull, once per file and before its first attempt; the
        /// single-file pull does not raise it.
        /// </summary>
        public event EventHandler<ControllerFilePullingEventArgs> ControllerFilePulling;

        public async Task<(FileOperationsErrorCode, IList<ControllerFileInformation>)> GetControllerDirectoryListing()
        {
            // A null listing result becomes GenericError with an empty list, and a result without
            // a list gets an empty one. Callers therefore never receive a null list. For PullFile
            // and RemoveFile, a failed listing looks like a missing file, which is FileNotFound
            // and is not retried.
            var listing = await Coordinator.RunTask(ControllerOperationLock, () => _fileService.ListDirectoryAsync(CancellationToken.None));
            return (listing?.LocalResult ?? FileOperationsErrorCode.GenericError, listing?.Listing ?? new List<ControllerFileInformation>());
        }

        /// <summary>
        /// The local copy is saved under saveFileName, or under the controller's name when none is
        /// given, and the result carries that saved name.
        /// </summary>
        public Task<ControllerFileOperationResultData> PullFileFromControllerWithRetries(string controllerFileName, string destinationFolder, int retryAttempts, int retryDelay, string saveFileName = null, CrcPosition crcPosition = CrcPosition.Prepend) =>
            WithRetries(() => PullFile(controllerFileName, destinationFolder, saveFileName ?? controllerFileName, CancellationToken.None), retryAttempts, retryDelay);

        public async Task<List<ControllerFileOperationResultData>> PullFilesFromControllerWithRetries(List<string> filesToPull, string destinationPath, int retryAttempts, int retryDelayMs, CancellationToken cancellationToken)
        {
            var results = new List<ControllerFileOperationResultData>();
            // Cancellation is checked only between files, so a cancelled run returns fewer results
            // than files asked for; a file already started keeps its retries, with the token
            // passed on to the read.
            for (var i = 0; i < filesToPull.Count && !cancellationToken.IsCancellationRequested; i++)
            {
                ControllerFilePulling?.Invoke(this, new ControllerFilePullingEventArgs(filesToPull[i], i + 1, filesToPull.Count));
                // The lambda reads i safely because the pull is awaited before the loop advances
                // it.
                results.Add(await WithRetries(() => PullFile(filesToPull[i], destinationPath, filesToPull[i], cancellationToken), retryAttempts, retryDelayMs));
            }

            return results;
        }

        public async Task<ControllerFileOperationResultData> PushFileToControllerWithRetries(string localFileName, string sourceFolder, int retryAttempts, int retryDelayMs, string saveFileName = null)
        {
            var path = Path.Combine(sourceFolder, localFileName);
            // A missing local file gives FileNotFound at once, with no retry and no controller
            // call.
            if (!_localFileIO.FileExists(path))
            {
                _logger.Warn($"Local file not found {path}");
                return new ControllerFileOperationResultData(localFileName, ControllerFileOperationResult.FileNotFound);
            }

            using var file = _localFileIO.OpenFileForReading(path);
            // The whole file is held in memory so that every attempt can send it again from the
            // start.
            var memory = new MemoryStream();
            await file.CopyToAsync(memory);
            return await PushStreamToControllerWithRetries(localFileName, memory, retryAttempts, retryDelayMs, saveFileName);
        }

        public async Task<List<ControllerFileOperationResultData>> PushFilesToControllerWithRetries(List<string> filesToPush, string sourcePath, int retryAttempts, int retryDelayMs)
        {
            var results = new List<ControllerFileOperationResultData>();
            // Files are pushed one after another, and a failed push does not stop the rest.
            foreach (var file in filesToPush)
                results.Add(await PushFileToControllerWithRetries(file, sourcePath, retryAttempts, retryDelayMs));
            return results;
        }

        /// <summary>
        /// Every attempt sends the same stream; PushStream rewinds it before each write.
        /// </summary>
        public Task<ControllerFileOperationResultData> PushStreamToControllerWithRetries(string localFileName, MemoryStream stream, int retryAttempts, int retryDelayMs, string saveFileName = null) =>
            WithRetries(() => PushStream(localFileName, stream, saveFileName ?? localFileName), retryAttempts, retryDelayMs);

        /// <summary>
        /// A name absent from the listing gives FileNotFound, which is not retried.
        /// </summary>
        public Task<ControllerFileOperationResultData> RemoveFileFromControllerWithRetries(string controllerFileName, int retryAttempts, int retryDelay) =>
            WithRetries(() => RemoveFile(controllerFileName), retryAttempts, retryDelay);

        public async Task<List<ControllerFileOperationResultData>> RemoveFilesFromControllerWithRetries(List<string> filesToRemove, int retryAttempts, int retryDelayMs)
        {
            var results = new List<ControllerFileOperationResultData>();
            foreach (var file in filesToRemove)
                results.Add(await RemoveFileFromControllerWithRetries(file, retryAttempts, retryDelayMs));
            return results;
        }

        /// <summary>
        /// The result of the first removal that did not succeed, or the last one.
        /// </summary>
        public async Task<FileServiceResult> RemoveAllFiles(CancellationToken cancellationToken = default)
        {
            // The listing is read once, so files that appear afterwards are not removed.
            var listing = await Coordinator.RunTask(ControllerOperationLock, () => _fileService.ListDirectoryAsync(cancellationToken));
            // Starting from the listing's own result means an empty listing returns that result,
            // for example a listing error with no files, while a null listing ends as Cancelled
            // through the last line.
            FileServiceResult result = listing;
            foreach (var file in listing?.Listing ?? new List<ControllerFileInformation>())
            {
                result = await Coordinator.RunTask(ControllerOperationLock, () => _fileService.RemoveFileAsync(file.Name, cancellationToken));
                // A null removal result also stops the loop and is returned as Cancelled.
                if (result?.LocalResult != FileOperationsErrorCode.Success)
                    break;
            }

            return result ?? new FileServiceResult { LocalResult = FileOperationsErrorCode.Cancelled };
        }

        /// <summary>
        /// A missing result counts as Cancelled, so WithRetries does not repeat it.
        /// </summary>
        private static ControllerFileOperationResult ToResult(FileServiceResult result) => result?.LocalResult switch
        {
            FileOperationsErrorCode.Success => ControllerFileOperationResult.Success,
            FileOperationsErrorCode.Cancelled or null => ControllerFileOperationResult.Cancelled,
            _ => ControllerFileOperationResult.Failed,
        };

        private async Task<ControllerFileOperationResultData> WithRetries(Func<Task<ControllerFileOperationResultData>> operation, int retryAttempts, int retryDelay)
        {
            var result = await operation();
            // failed counts the attempts made so far. With retryAttempts 3 and repeated failures,
            // attempts 1 and 2 are logged, the delay runs twice, and the loop stops after the
            // third attempt. With 0 or 1 only the first attempt runs. Success, Cancelled and
            // FileNotFound end the loop at once.
            for (var failed = 1; result.ResultCode == ControllerFileOperationResult.Failed && failed < retryAttempts; failed++)
            {
                _logger.Warn($"{result.FileName} failed, attempt {failed} of {retryAttempts}");
                await Task.Delay(retryDelay);
                result = await operation();
            }

            return result;
        }

        private async Task<ControllerFileOperationResultData> PullFile(string controllerFileName, string destinationFolder, string saveFileName, CancellationToken cancellationToken)
        {
            // The result starts as FileNotFound under the saved name and stays so when no listing
            // entry matches the name exactly, case included.
            var result = new ControllerFileOperationResultData(saveFileName, ControllerFileOperationResult.FileNotFound);
            var (_, listing) = await GetControllerDirectoryListing();
            var file = listing.FirstOrDefault(f => f.Name == controllerFileName);
            if (file != null)
            {
                using var memory = new MemoryStream();
                var read = await Coordinator.RunTask(ControllerOperationLock, () => _fileService.ReadFileAsync(file.Name, memory, file.Size, cancellationToken));
                // An empty controller file counts as Success whatever the read returned, and an
                // empty local file is written.
                result.ResultCode = file.Size == 0 ? ControllerFileOperationResult.Success : ToResult(read);
                // Only a successful read touches the local file; after a failed read any earlier
                // copy stays as it was.
                if (result.ResultCode == ControllerFileOperationResult.Success)
                {
                    _localFileIO.CreateDirectory(destinationFolder);
                    var path = Path.Combine(destinationFolder, saveFileName);
                    _localFileIO.DeleteFile(path);
                    // The read has moved the stream's position past the data, so rewinding makes
                    // the write start at the first byte.
                    memory.Position = 0;
                    _localFileIO.WriteToFile(memory, path);
                }
            }

            _logger.Info($"Pull {controllerFileName} -> {saveFileName}: {result.ResultCode}");
            ControllerFilePulled?.Invoke(this, new ControllerFilePulledEventArgs(result));
            return result;
        }

        private async Task<ControllerFileOperationResultData> PushStream(string localFileName, MemoryStream stream, string saveFileName)
        {
            // Rewound on every attempt, because an earlier attempt or the copy made by
            // PushFileToControllerWithRetries may have left the position at the end.
            stream.Position = 0;
            var write = await Coordinator.RunTask(ControllerOperationLock, () => _fileService.WriteFileAsync(saveFileName, stream, CancellationToken.None));
            // The result is named by the local name, while the controller file is written as
            // saveFileName.
            var result = new ControllerFileOperationResultData(localFileName, ToResult(write));
            _logger.Info($"Push {localFileName} -> {saveFileName}: {result.ResultCode}");
            return result;
        }

        private async Task<ControllerFileOperationResultData> RemoveFile(string controllerFileName)
        {
            var result = new ControllerFileOperationResultData(controllerFileName, ControllerFileOperationResult.FileNotFound);
            var (_, listing) = await GetControllerDirectoryListing();
            // The removal is only sent when the name matches a listing entry exactly.
            if (listing.Any(f => f.Name == controllerFileName))
                result.ResultCode = ToResult(await Coordinator.RunTask(ControllerOperationLock, () => _fileService.RemoveFileAsync(controllerFileName, CancellationToken.None)));
            return result;
        }
    }

    public class ControllerFilePulledEventArgs : EventArgs
    {
        public ControllerFilePulledEventArgs(ControllerFileOperationResultData data)
        {
            Data = data;
        }

        public ControllerFileOperationResultData Data { get; }
    }

    /// <summary>
    /// Progress of a pull of several files; the index counts from 1.
    /// </summary>
    public class ControllerFilePullingEventArgs : EventArgs
    {
        public ControllerFilePullingEventArgs(string fileName, int index, int total)
        {
            FileName = fileName;
            Index = index;
            Total = total;
        }

        public string FileName { get; }

        public int Index { get; }

        public int Total { get; }

        public override string ToString() => $"Pulling {FileName} from Controller ( {Index} / {Total} )";
    }
}
