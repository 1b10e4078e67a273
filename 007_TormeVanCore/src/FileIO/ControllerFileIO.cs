/*
 * Moves files between local storage and a connected controller through a file service. It can pull
 * a controller file into a local folder, push a local file to the controller, remove files, and
 * list the controller directory. Each file service call goes through Coordinator.RunTask with one
 * static one-slot semaphore, which all instances share. Pull and remove first fetch a directory
 * listing to find the file by exact name, so each of them also raises
 * ControllerFileListingComplete. The WithRetries wrappers repeat only on Failed, and the list
 * variants handle files one after another in list order.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using TormeVan.Common.Coordinator;
using TormeVan.Common.Extensions;
using TormeVan.Core.DataModels;
using Common.Logging;
using Common.Tools;
using RenviRio.Communication;
using RenviRio.FileOperations;
using RenviRio.FileOperations.Common;
using Microsoft.Maui.Controls.Internals;


namespace TormeVan.Core.FileIO
{
    public class ControllerFileIO : IControllerFileIO
    {
        private IFileService _fileService;
        private ILog _logger;
        private ILocalFileIO _localFileIO;
        private ICrcFileService _crcFileService;
        private IDeviceConnection _device;
        /// <summary>
        /// Static, so every instance sees the same value; when true, pulled data must pass CheckCrc
        /// before it is saved, and pushed data before it is sent.
        /// </summary>
        private static bool _checkCrc = false;
        /// <summary>
        /// One slot, shared by all instances: it is handed to Coordinator.RunTask with every list,
        /// read, write and remove call on the file service.
        /// </summary>
        private static readonly SemaphoreSlim _controllerOperationLock = new SemaphoreSlim(1, 1);
        
        /// <summary>
        /// Message fragments that are combined with file names and result codes in the log lines
        /// below.
        /// </summary>
        private const string pull_attempt = "Attempting controller file pull.";
        private const string remove_attempt = "Attempting controller file remove.";
        private const string file_found_saving = "Found file on controller! Saving to local files.";
        private const string file_saved = "Saved to local files! ";

        private const string pull_failed = "File Pull Failed!";
        private const string pull_Cancelled = "File Pull Cancelled!";
        private const string fail_reason_readFileAsync = "ReadFileAsync Failed.";
        private const string fail_reason_notFound = "File not found on controller.";
        private const string push_succeess = "Controller file push successful";
        private const string push_cancelled = "Controller file push cancelled";
        private const string push_failed = "Controller file push failed";
        private const string fail_reason_writeFileAsync = "WriteFileAsync Failed.";
        private const string local_file_not_found = "Local file not found";
        private const string crc_check_failed = "Crc Check Failed";

        /// <summary>
        /// Raised once for each PullFileFromController call, whatever the outcome, including
        /// FileNotFound.
        /// </summary>
        public event EventHandler<ControllerFilePulledEventArgs> ControllerFilePulled;
        /// <summary>
        /// Raised by both listing methods, and so also by every pull and remove, since those look
        /// the file up in a fresh listing.
        /// </summary>
        public event EventHandler<ListDirectoryResultEventArgs> ControllerFileListingComplete;
        /// <summary>
        /// Raised only by PullFilesFromControllerWithRetries, before each file in the list is
        /// pulled.
        /// </summary>
        public event EventHandler<ControllerFilePullingEventArgs> ControllerFilePulling;

        public ControllerFileIO(ILogProvider logprovider, IFileService fileservice, ILocalFileIO localFileIO,  ICrcFileService crcFileService,IDeviceConnection device)
        {
            _fileService = fileservice;
            _logger = logprovider.GetLogger<ControllerFileIO>();
            _localFileIO = localFileIO;
            _crcFileService = crcFileService;
            _device = device;
            // The device event is wired here, so a listing is requested each time the connection
            // reports connected.
            _device.ConnectionStatusChanged += _device_ConnectionStatusChanged;
        }
         
        /// <summary>
        /// Runs only on a transition to connected; a disconnect does nothing.
        /// </summary>
        private void _device_ConnectionStatusChanged(object sender, bool connected)
        {
            if (connected)
            {
                // The listing runs in the background so that the event handler returns at once.
                Task.Run( async () =>
                {
                    var listing = await GetControllerDirectoryListing();

                    // An empty or null listing is not logged and leaves the CRC flag untouched.
                    if (listing != null  &&  listing.Count > 0)
                    {
                        _logger.Info("ListDirectory [" + string.Join(", ", listing.Select(f=>f.Name)) + "]");
                        if (_checkCrc == true)
                        {
                            // The name match is exact and case-sensitive.
                            if (listing.Any(f => f.Name == "use.crc"))
                            {
                                _checkCrc = true;
                            }
                        }
                    }
                }).ThrowsExceptionOnMainThread();
            }
        }

        /// <summary>
        /// Retrieves a list of File Information from the file service.
        /// </summary>
        /// <returns>List of File Information.</returns>
        public  async Task<IList<ControllerFileInformation>> GetControllerDirectoryListing()
        {
            // The token comes from a new source that is not kept anywhere, so nothing here can
            // cancel the listing.
            var listResult = await Coordinator.RunTask(_controllerOperationLock, () =>
            {
                return _fileService.ListDirectoryAsync(new CancellationTokenSource().Token);
            });

            // Subscribers get a copy of the listing together with both the local and the
            // controller result codes.
            ControllerFileListingComplete?.Invoke(this, new ListDirectoryResultEventArgs(listResult.Listing.ToList(), listResult.LocalResult, listResult.ControllerResult));

            return listResult.Listing;
        }

        /// <summary>
        /// Same as GetControllerDirectoryListing, but it also returns the controller's result code.
        /// </summary>
        public async Task<(FileOperationResultCode, IList<ControllerFileInformation>)> GetControllerDirectoryListingWithControllerResult()
        {
            var listResult = await Coordinator.RunTask(_controllerOperationLock, () =>
            {
                return _fileService.ListDirectoryAsync(new CancellationTokenSource().Token);
            });

            ControllerFileListingComplete?.Invoke(this, new ListDirectoryResultEventArgs(listResult.Listing.ToList(), listResult.LocalResult, listResult.ControllerResult));

            // A missing controller result is reported as Timeout; for example, a null
            // ControllerResult gives (Timeout, listing).
            return (listResult.ControllerResult.GetValueOrDefault(FileOperationResultCode.Timeout), listResult.Listing);
        }
        /// <summary>
        /// Looks the file up in a fresh listing, reads it into memory, and writes it to
        /// destinationFolder/saveFileName. The result carries saveFileName, not the controller
        /// name. When _checkCrc is set, the data must first pass CheckCrc at crcPosition. The
        /// method raises ControllerFilePulled, then returns the same result.
        /// </summary>
        private async Task<ControllerFileOperationResultData> PullFileFromController(string controllerFileName, string destinationFolder, string saveFileName, CrcPosition crcPosition = CrcPosition.Append, CancellationToken cancellationToken = new CancellationToken())
        {
            var result = new ControllerFileOperationResultData(saveFileName, ControllerFileOperationResult.None);
            // This starting value only matters as a placeholder; both branches below overwrite it
            // before the switch.
            var localFileIOResult = FileOperationsErrorCode.GenericError;


            _logger.InfoFormat($"{pull_attempt} {controllerFileName}");

            var destinationPath = Path.Combine(destinationFolder, saveFileName);

            var listDir = await GetControllerDirectoryListing();
            // Takes the first entry whose name matches exactly; if there is none, the result is
            // FileNotFound and nothing is read.
            var fileInformation = listDir.FirstOrDefault(c => c.Name == controllerFileName);


            if (fileInformation != null)
            {
                _logger.Info($"{file_found_saving} {controllerFileName} - {saveFileName} ");
                // The listed size is cast to int to set the capacity up front, so the buffer is
                // sized to the file.
                using (var controllerStream = new MemoryStream((int)fileInformation.Size))
                {

                    // A zero-byte file is not read at all and counts as Success, so an empty local
                    // file gets written.
                    if (fileInformation.Size != 0)
                    {
                        var response = await Coordinator.RunTask(_controllerOperationLock, () =>
                        {
                            return _fileService.ReadFileAsync(fileInformation.Name, controllerStream, fileInformation.Size, cancellationToken);
                        });
                        // Only the local result code decides the outcome; the controller result
                        // code is not consulted here.
                        localFileIOResult = response.LocalResult.Value;
                        
                    }
                    else
                    {
                        localFileIOResult = FileOperationsErrorCode.Success;
                    }
                


                    // The read leaves the position at the end, so the stream is rewound before CRC
                    // checking or writing starts at byte 0.
                    controllerStream.Seek(0, SeekOrigin.Begin);

                    switch (localFileIOResult)
                    {
                        case FileOperationsErrorCode.Success:

                            // Without CRC checking, any successful read is saved; the destination
                            // folder is created on demand.
                            if (_checkCrc == false)
                            {
                                if (!_localFileIO.DirectoryExists(destinationFolder))
                                {
                                    _localFileIO.CreateDirectory(destinationFolder);
                                }

                                _localFileIO.WriteToFile(controllerStream, destinationPath);
                                result.ResultCode = ControllerFileOperationResult.Success;
                                _logger.Info($"{file_saved} {saveFileName}");
                            }
                            else
                            {
                                // The data is saved only if the CRC at crcPosition checks out;
                                // otherwise nothing is written and the result is Failed, which
                                // allows the caller's retries.
                                if (_crcFileService.CheckCrc(controllerStream, crcPosition))
                                {
                                    if (!_localFileIO.DirectoryExists(destinationFolder))
                                    {
                                        _localFileIO.CreateDirectory(destinationFolder);
                                    }

                                    _localFileIO.WriteToFile(controllerStream, destinationPath);
                                    result.ResultCode = ControllerFileOperationResult.Success;
                                    _logger.Info($"{file_saved} {saveFileName} With a valid crc");
                                }
                                else
                                {
                                    result.ResultCode = ControllerFileOperationResult.Failed;
                                    _logger.Info($"{pull_failed} {controllerFileName} {fail_reason_readFileAsync} {localFileIOResult.ToString()} {crc_check_failed}");
                                }
                            }

                            break;
                        // Cancelled and every other code are logged but not saved; only Failed
                        // (the default branch) leads to a retry in the wrapper.
                        case FileOperationsErrorCode.Cancelled:
                            result.ResultCode = ControllerFileOperationResult.Cancelled;
                            _logger.Warn($"{pull_Cancelled} {controllerFileName} {fail_reason_readFileAsync} {localFileIOResult.ToString()}");
                            break;

                        default:
                            result.ResultCode = ControllerFileOperationResult.Failed;
                            _logger.Error($"{pull_failed} {controllerFileName} {fail_reason_readFileAsync} {localFileIOResult.ToString()}");
                            break;
                    }
                }
            }
            else
            {
                _logger.Warn($"{fail_reason_notFound} {controllerFileName}");
                result.ResultCode = ControllerFileOperationResult.FileNotFound;
            }


            ControllerFilePulled?.Invoke(this, new ControllerFilePulledEventArgs(result));

            return result;
        }


        /// <summary>
        /// Calls PullFileFromController until it returns something other than Failed, or until
        /// retryAttempts failures have been counted. Example: retryAttempts 3 with every attempt
        /// failing gives three pulls with two delays of retryDelay ms between them. retryAttempts 0
        /// still runs one pull, because the loop is a do-while. Cancelled, FileNotFound and Success
        /// end the loop at once.
        /// </summary>
        public async Task<ControllerFileOperationResultData> PullFileFromControllerWithRetries(string controllerFileName, string destinationFolder, int retryAttempts, int retryDelay, string saveFileName = null, CrcPosition crcPosition = CrcPosition.Prepend, CancellationToken cancellationToken = new CancellationToken())
        {
            // When no save name is given, the file is stored locally under its controller name.
            saveFileName = saveFileName ?? controllerFileName;
            var pullResult = new ControllerFileOperationResultData(controllerFileName, ControllerFileOperationResult.None);
            int failedAttemps = 0;
            do
            {
                pullResult = await PullFileFromController(controllerFileName, destinationFolder, saveFileName, crcPosition, cancellationToken);
                if (pullResult.ResultCode == ControllerFileOperationResult.Failed)
                {
                    failedAttemps++;
                    _logger.Warn($"{controllerFileName} pull failed! Attempt {failedAttemps} of {retryAttempts}");
                    if (failedAttemps < retryAttempts)
                    {
                        // The delay is skipped after the last counted failure, so no time is spent
                        // waiting once retries are used up.
                        await Task.Delay(retryDelay);
                    }
                }
            } while (pullResult.ResultCode == ControllerFileOperationResult.Failed && failedAttemps < retryAttempts);

            return pullResult;
        }

        /// <summary>
        /// Pulls each named file with retries, in list order, into destinationPath. A failed file
        /// is logged and the loop goes on to the next one. This method's crcPosition default is
        /// None, and that value is passed down in place of the single-file default of Prepend.
        /// </summary>
        public async Task<List<ControllerFileOperationResultData>> PullFilesFromControllerWithRetries(List<string> filesToPull, string destinationPath, int retryAttempts, int retryDelayMs, CancellationToken cancellationToken = new CancellationToken(), CrcPosition crcPosition = CrcPosition.None)
        {
            var results = new List<ControllerFileOperationResultData>();

            for (int i = 0; i < filesToPull.Count; i++)
            {
                var file = filesToPull[i];
                // The index is 1-based; for example, the second of five files is reported as 2 /
                // 5.
                ControllerFilePulling?.Invoke(this, new ControllerFilePullingEventArgs(file, i + 1, filesToPull.Count));
                var result = await PullFileFromControllerWithRetries(file, destinationPath, retryAttempts, retryDelayMs, cancellationToken: cancellationToken, crcPosition: crcPosition);
                results.Add(result);
                if (result.ResultCode != ControllerFileOperationResult.Success)
                {
                    _logger.Warn($"Could not pull file [{result.FileName}] from Controller: [{result.ResultCode}]");
                }

                // Cancellation is checked only after a file finishes. The method then returns an
                // empty list, and the results gathered so far are dropped.
                if (cancellationToken.IsCancellationRequested)
                {
                    //if it was cancelled, the file could have been saved, let it handle that
                    _logger.Warn($"Background file pulling task was cancelled. {result.FileName} was pulled from Controller [{result.ResultCode}].");
                    // Lists the requested names that have no result yet; this compares against
                    // result FileName values, which for pulls hold the save name.
                    _logger.Warn(String.Join(",", filesToPull.Except(results.Select(r => r.FileName))) + " not pulled from Controller");
                    return new List<ControllerFileOperationResultData>();
                }
            }

            return results;

        }

        /// <summary>
        /// Reads a local file fully into memory and writes it to the controller under saveFileName.
        /// The data is checked for a prepended CRC first when _checkCrc is set. Returns
        /// FileNotFound without touching the controller when the local file is missing.
        /// </summary>
        private async Task<ControllerFileOperationResultData> PushFileToController(string localFileName, string sourceFolder, string saveFileName)
        {
            var result = new ControllerFileOperationResultData(localFileName, ControllerFileOperationResult.None);

            // A placeholder only; it is overwritten by the write result before the switch reads
            // it.
            var localFileIOResult = FileOperationsErrorCode.WriteError;
            var filePath = Path.Combine(sourceFolder, localFileName);

            // A missing local file gives FileNotFound, which the retry wrapper does not repeat.
            if (!_localFileIO.FileExists(filePath))
            {
                result.ResultCode = ControllerFileOperationResult.FileNotFound;
                _logger.Warn(local_file_not_found + " " + filePath);
                return result;
            }

            using (var file = _localFileIO.OpenFileForReading(filePath))
            {
                using (var fileStream = new MemoryStream())
                {
                    await file.CopyToAsync(fileStream);
                    // Cast to int and used only in the success log message.
                    int file_size = (int)fileStream.Length;

                    if (_checkCrc == true)
                    {
                        // Pushed files are always checked with the CRC at the front, whatever
                        // position the pull methods use.
                        var isValid = _crcFileService.CheckCrc(fileStream, CrcPosition.Prepend);

                        if (isValid == false)
                        {
                            _logger.Error($"{localFileName } could not be validated with Crc so it will not be sent to controller. This Should never happen");
                            // This result is built with the default constructor, not the local
                            // file name, and its Failed code causes the wrapper to retry.
                            return new ControllerFileOperationResultData() { ResultCode = ControllerFileOperationResult.Failed };
                        }
                        
                    }

                    // CopyToAsync leaves the position at the end, so the stream is rewound before
                    // the file service reads it for the write.
                    fileStream.Position = 0;

                    var writeFileResult = await Coordinator.RunTask(_controllerOperationLock, () =>
                    {
                        return _fileService.WriteFileAsync(saveFileName, fileStream, new CancellationTokenSource().Token);
                    });
                    // As with pulls, only the local result code is mapped to the outcome.
                    localFileIOResult = writeFileResult.LocalResult.Value;
                    
                    switch (localFileIOResult)
                    {
                        case FileOperationsErrorCode.Success:
                            result.ResultCode = ControllerFileOperationResult.Success;
                            _logger.Info($"{push_succeess} {localFileName} -> {saveFileName} {file_size} bytes");
                            break;

                        case FileOperationsErrorCode.Cancelled:
                            result.ResultCode = ControllerFileOperationResult.Cancelled;
                            _logger.Warn($"{push_cancelled} {localFileName} -> {saveFileName} {fail_reason_writeFileAsync} {localFileIOResult.ToString()}");
                            break;

                        default:
                            result.ResultCode = ControllerFileOperationResult.Failed;
                            _logger.Error($"{push_failed} {localFileName} -> {saveFileName} {fail_reason_writeFileAsync} {localFileIOResult.ToString()}");
                            break;
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// The same retry scheme as the pull wrapper: repeat only on Failed, at most retryAttempts
        /// counted failures, and a delay of retryDelayMs ms between attempts but not after the
        /// last.
        /// </summary>
        public async Task<ControllerFileOperationResultData> PushFileToControllerWithRetries(string localFileName, string sourceFolder, int retryAttempts, int retryDelayMs, string saveFileName = null)
        {
            // Without a save name, the controller copy keeps the local file name.
            saveFileName = saveFileName ?? localFileName;
            var pushResult = new ControllerFileOperationResultData(localFileName, ControllerFileOperationResult.None);

            int failedAttemps = 0;
            do
            {
                pushResult = await PushFileToController(localFileName, sourceFolder, saveFileName);
                if (pushResult.ResultCode == ControllerFileOperationResult.Failed)
                {
                    failedAttemps++;
                    _logger.Warn($"{localFileName} push failed! Attempt {failedAttemps} of {retryAttempts}");
                    if (failedAttemps < retryAttempts)
                    {
                        await Task.Delay(retryDelayMs);
                    }
                }
            } while (pushResult.ResultCode == ControllerFileOperationResult.Failed && failedAttemps < retryAttempts);

            return pushResult;
        }

        /// <summary>
        /// Pushes files one at a time in list order, using the source file name as the controller
        /// name. A failure is logged, and the loop continues with the remaining files. It returns
        /// one result per input file, in input order.
        /// </summary>
        public async Task<List<ControllerFileOperationResultData>> PushFilesToControllerWithRetries(List<string> filesToPush, string sourcePath, int retryAttempts, int retryDelayMs)
        {
            var results = new List<ControllerFileOperationResultData>();
            foreach(var file in filesToPush)
            {
                var result = await PushFileToControllerWithRetries(file, sourcePath, retryAttempts, retryDelayMs);
                results.Add(result);
                if (result.ResultCode != ControllerFileOperationResult.Success)
                {
                    _logger.Warn($"Could not push file [{result.FileName}] to Controller: [{result.ResultCode}]");
                }
            }
            return results;
        }
        /// <summary>
        /// Looks the file up in a fresh listing and removes it by the listed name. A missing file
        /// is reported as FileNotFound without any remove call. Unlike a pull, no completion event
        /// is raised.
        /// </summary>
        private async Task<ControllerFileOperationResultData> RemoveFileFromController(string controllerFileName)
        {
            _logger.InfoFormat($"{remove_attempt} {controllerFileName}");
            var result = new ControllerFileOperationResultData(controllerFileName, ControllerFileOperationResult.None);
            // A placeholder only, overwritten by the remove result whenever the file is found.
            var fileOperationResult = FileOperationsErrorCode.DeleteError;
            var fileList = await GetControllerDirectoryListing();
            var fileInformation = fileList.FirstOrDefault(c => c.Name == controllerFileName);

            if (fileInformation != null)
            {
                var fileResult = await Coordinator.RunTask(_controllerOperationLock, () =>
                {
                    return _fileService.RemoveFileAsync(fileInformation.Name, new CancellationTokenSource().Token);
                });
                fileOperationResult = fileResult.LocalResult.Value;

                switch (fileOperationResult)
                {
                    case FileOperationsErrorCode.Success:
                        result.ResultCode = ControllerFileOperationResult.Success;
                        break;
                    case FileOperationsErrorCode.Cancelled:
                        result.ResultCode = ControllerFileOperationResult.Cancelled;
                        break;

                    default:
                        result.ResultCode = ControllerFileOperationResult.Failed;
                        break;
                }
            }
            else
            {
                _logger.Warn($"File not found on controller. {controllerFileName}");
                result.ResultCode = ControllerFileOperationResult.FileNotFound;
            }
            return result;
        }


        /// <summary>
        /// Repeats the remove only while the result is Failed, for up to retryAttempts counted
        /// failures, waiting retryDelay ms between tries.
        /// </summary>
        public async Task<ControllerFileOperationResultData> RemoveFileFromControllerWithRetries(string controllerFileName, int retryAttempts, int retryDelay)
        {

            var removeResult = new ControllerFileOperationResultData(controllerFileName, ControllerFileOperationResult.None);

            int failedAttemps = 0;
            do
            {
                removeResult = await RemoveFileFromController(controllerFileName);
                if (removeResult.ResultCode == ControllerFileOperationResult.Failed)
                {
                    failedAttemps++;
                    _logger.Warn($"{controllerFileName} remove failed! Attempt {failedAttemps} of {retryAttempts}");
                    if (failedAttemps < retryAttempts)
                    {
                        await Task.Delay(retryDelay);
                    }
                }
            } while (removeResult.ResultCode == ControllerFileOperationResult.Failed && failedAttemps < retryAttempts);

            return removeResult;
        }

        /// <summary>
        /// Removes files one after another with retries and keeps going past failures; it returns
        /// one result per requested name, in input order.
        /// </summary>
        public async Task<List<ControllerFileOperationResultData>> RemoveFilesFromControllerWithRetries(List<string> filesToRemove, int retryAttempts, int retryDelayMs)
        {
            var results = new List<ControllerFileOperationResultData>();

            foreach (var fileToRemove in filesToRemove)
            {
                var result = await RemoveFileFromControllerWithRetries(fileToRemove, retryAttempts, retryDelayMs);
                results.Add(result);
                if (result.ResultCode != ControllerFileOperationResult.Success)
                {
                    // Here the result object itself is formatted into the log line, not just its
                    // code.
                    _logger.Warn($"Could not remove file [{fileToRemove}] from Controller: {result}");
                }
            }

            return results;
        }

    }

    /// <summary>
    /// Wraps a single pull result so ControllerFilePulled can carry it.
    /// </summary>
    public class ControllerFilePulledEventArgs : EventArg<ControllerFileOperationResultData>
    {
        public ControllerFilePulledEventArgs(ControllerFileOperationResultData data) : base(data)
        {
        }
    }

    /// <summary>
    /// Progress data for one file in a batch pull; it can only be read through ToString.
    /// </summary>
    public class ControllerFilePullingEventArgs
    {
        private readonly string _filename;
        private readonly int _index;
        private readonly int _total;

        public ControllerFilePullingEventArgs(string filename, int index, int total)
        {
            _filename = filename;
            _index = index;
            _total = total;
        }

        /// <summary>
        /// For example, index 2 and total 5 for file a.bin gives "Pulling a.bin from Controller ( 2
        /// / 5 )".
        /// </summary>
        public override string ToString() => $"Pulling {_filename} from Controller ( {_index} / {_total} )";
    }
}
