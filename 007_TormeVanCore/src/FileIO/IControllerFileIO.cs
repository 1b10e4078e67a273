using TormeVan.Core.DataModels;
using RenviRio.FileOperations;

namespace TormeVan.Core.FileIO;

/// <summary>
/// Represents the interface for controller file I/O operations.
/// </summary>
public interface IControllerFileIO
{
    /// <summary>
    /// Asynchronously retrieves the directory listing of files and folders from the controller.
    /// </summary>
    /// <returns>A Task containing the list of controller file information.</returns>
    Task<IList<ControllerFileInformation>> GetControllerDirectoryListing();

    /// <summary>
    /// Asynchronously retrieves the directory listing of files and folders from the controller along with the result code.
    /// </summary>
    /// <returns>A Task containing a tuple with the result code and a list of controller file information.</returns>
    Task<(FileOperationResultCode, IList<ControllerFileInformation>)> GetControllerDirectoryListingWithControllerResult();

    /// <summary>
    /// Pull a file from the controller, automatically retrying as necessary. Raises an event whenever pulling a file is
    /// attempted, and whenever it succeeds One event is raised for each pull action (attempt or success). If all
    /// attempts fail, the returned successful value will be false.
    /// </summary>
    /// <param name="controllerFileName">the name of the controller file attempting to be pulled</param>
    /// <param name="destinationFolder">the folder to save it to on the android device</param>
    /// <param name="retryAttempts">the number of times to retry</param>
    /// <param name="retryDelay">the amount of time in milliseconds to wait between each failed attempt.</param>
    /// <param name="saveFileName">the name of the file when it's stored locally. Useful for when we pull files with
    /// the same name from multiple directories (_log/UNLOAD1.UUF, _log/IMAGE1_2.UUF, etc.)</param>
    /// <param name="cancellationToken">an optional cancellation token to cancel the pull action if desired.</param>
    /// /// <param name="crcPosition">the position where the crc is stored in the file being pulled, if it exists.</param>
    /// <returns>the result of whether the last attempt succeeded or not</returns>
    Task<ControllerFileOperationResultData> PullFileFromControllerWithRetries(string controllerFileName,
        string destinationFolder, int retryAttempts, int retryDelay, string saveFileName = null,
        CrcPosition crcPosition = CrcPosition.Prepend, CancellationToken cancellationToken = default);

    /// <summary>
    /// Pull a list of files from the controller with retries, providing feedback for each attempt.
    /// </summary>
    /// <param name="filesToPull">List of file names to pull from the controller.</param>
    /// <param name="destinationPath">The path to store the files on the local device.</param>
    /// <param name="retryAttempts">Number of retry attempts for each file.</param>
    /// <param name="retryDelayMs">Delay in milliseconds between retry attempts.</param>
    /// <param name="cancellationToken">an optional cancellation token to cancel the pull action if desired.</param>
    /// <returns>A list of ControllerFileOperationResultData objects representing the result of each file pull operation.</returns>
    Task<List<ControllerFileOperationResultData>> PullFilesFromControllerWithRetries(List<string> filesToPull,
        string destinationPath, int retryAttempts, int retryDelayMs, CancellationToken cancellationToken = default, CrcPosition crcPosition = CrcPosition.None);

    /// <summary>
    /// Push a file to the controller, automatically retrying as necessary. Raises an event whenever pushing a file is
    /// attempted, and whenever it succeeds One event is raised for each push action (attempt or success). If all
    /// attempts fail, the returned successful value will be false.
    /// </summary>
    /// <param name="localFileName">the name of the controller file attempting to be pulled</param>
    /// <param name="sourceFolder">the folder to save it to on the android device</param>
    /// <param name="retryAttempts">the number of times to retry</param>
    /// <param name="retryDelayMs">the amount of time in milliseconds to wait between each failed attempt.</param>
    /// <param name="saveFileName">the name of the file when it's stored on the controller. Useful for when we push files with
    /// the same name from multiple directories (_log/UNLOAD1.UUF, _log/IMAGE1_2.UUF, etc.)</param>
    /// <returns>the result of whether the last attempt succeeded or not</returns>
    Task<ControllerFileOperationResultData> PushFileToControllerWithRetries(string localFileName, string sourceFolder,
        int retryAttempts, int retryDelayMs, string saveFileName = null);

    /// <summary>
    /// Push a list of files to the controller with retries, providing feedback for each attempt.
    /// </summary>
    /// <param name="filesToPush">List of file names to pull from the controller.</param>
    /// <param name="retryAttempts">Number of retry attempts for each file.</param>
    /// <param name="sourcePath">The path to store the files on the local device.</param>
    /// <param name="retryDelayMs">Delay in milliseconds between retry attempts.</param>
    /// <returns>A list of ControllerFileOperationResultData objects representing the result of each file pull operation.</returns>
    Task<List<ControllerFileOperationResultData>> PushFilesToControllerWithRetries(List<string> filesToPush,
        string sourcePath,
        int retryAttempts, int retryDelayMs);


    /// <summary>
    /// Remove a file from the controller, automatically retrying as necessary. Raises an event whenever removing a file is
    /// attempted, and whenever it succeeds One event is raised for each removal action (attempt or success). If all
    /// attempts fail, the returned successful value will be false.
    /// </summary>
    /// <param name="controllerFileName">the name of the controller file attempting to be pulled</param>
    /// <param name="retryAttempts">the number of times to retry</param>
    /// <param name="retryDelay">the amount of time in milliseconds to wait between each failed attempt.</param>
    /// <returns>the result of whether the last attempt succeeded or not</returns>
    Task<ControllerFileOperationResultData> RemoveFileFromControllerWithRetries(string controllerFileName,
        int retryAttempts, int retryDelay);

    /// <summary>
    /// Remove a list of files from the controller, providing feedback for each attempt.
    /// </summary>
    /// <param name="filesToRemove">List of file names to remove from the controller.</param>
    /// <param name="retryAttempts">Number of retry attempts for each file.</param>
    /// <param name="retryDelayMs">Delay in milliseconds between retry attempts.</param>
    /// <returns>A Task with list of ControllerFileOperationResultData objects representing the result of each file removal operation.</returns>
    Task<List<ControllerFileOperationResultData>> RemoveFilesFromControllerWithRetries(List<string> filesToRemove,
        int retryAttempts, int retryDelayMs);

    /// <summary>
    /// Event raised when a file is pulled from the controller.
    /// </summary>
    event EventHandler<ControllerFilePulledEventArgs> ControllerFilePulled;

    /// <summary>
    /// Event raised upon completion of the controller file listing operation.
    /// </summary>
    event EventHandler<ListDirectoryResultEventArgs> ControllerFileListingComplete;

    /// <summary>
    /// Event raised when a file is being pulled from the controller.
    /// </summary>
    event EventHandler<ControllerFilePullingEventArgs> ControllerFilePulling;
}
