/*
 * Contract for moving files between the app and the controller: listing the controller's
 * directory, and pulling, pushing or removing one file or a list of files. Each of these transfers
 * takes a retry count and a delay between attempts. Progress is reported through the pulling and
 * pulled events rather than through the return values. Results come back as
 * ControllerFileOperationResultData, one object for single-file calls and a list for batch calls.
 */
using RenviRio.FileOperations;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velmezo.SD7.App.Maui
{
    public interface IControllerFileIO
    {
        event EventHandler<ControllerFilePulledEventArgs> ControllerFilePulled;
        event EventHandler<ControllerFilePullingEventArgs> ControllerFilePulling;

        /// <summary>
        /// Returns the error code alongside the listing, so callers must check the code before
        /// trusting the list.
        /// </summary>
        Task<(FileOperationsErrorCode, IList<ControllerFileInformation>)> GetControllerDirectoryListing();
        /// <summary>
        /// saveFileName is optional and null by default; crcPosition tells where the CRC sits in
        /// the pulled data and defaults to Prepend.
        /// </summary>
        Task<ControllerFileOperationResultData> PullFileFromControllerWithRetries(string controllerFileName, string destinationFolder, int retryAttempts, int retryDelay, string saveFileName = null, CrcPosition crcPosition = CrcPosition.Prepend);
        /// <summary>
        /// Among the pull, push and remove methods, only the batch pull accepts a cancellation
        /// token.
        /// </summary>
        Task<List<ControllerFileOperationResultData>> PullFilesFromControllerWithRetries(List<string> filesToPull, string destinationPath, int retryAttempts, int retryDelayMs, System.Threading.CancellationToken cancellationToken);
        Task<ControllerFileOperationResultData> PushFileToControllerWithRetries(string localFileName, string sourceFolder, int retryAttempts, int retryDelayMs, string saveFileName = null);
        Task<List<ControllerFileOperationResultData>> PushFilesToControllerWithRetries(List<string> filesToPush, string sourcePath, int retryAttempts, int retryDelayMs);
        Task<ControllerFileOperationResultData> RemoveFileFromControllerWithRetries(string controllerFileName, int retryAttempts, int retryDelay);
        Task<List<ControllerFileOperationResultData>> RemoveFilesFromControllerWithRetries(List<string> filesToRemove, int retryAttempts, int retryDelayMs);
        /// <summary>
        /// Pushes data already held in memory, so no local source folder is involved.
        /// </summary>
        Task<ControllerFileOperationResultData> PushStreamToControllerWithRetries(string localFileName, System.IO.MemoryStream stream, int retryAttempts, int retryDelayMs, string saveFileName = null);

        /// <summary>
        /// Returns the library's FileServiceResult rather than ControllerFileOperationResultData,
        /// and takes an optional cancellation token.
        /// </summary>
        Task<RenviRio.FileOperations.Common.FileServiceResult> RemoveAllFiles(System.Threading.CancellationToken cancellationToken = default);
    }
}
