namespace RenviRio.FileOperations.Common
{
    /// <summary>
    /// How a file service operation ended.
    /// </summary>
    public class FileServiceResult
    {
        /// <summary>
        /// How the operation ended on this side; set on every result the service returns.
        /// </summary>
        public FileOperationsErrorCode? LocalResult { get; set; }

        /// <summary>
        /// The controller's answer to the last request sent; null when none came in time.
        /// </summary>
        public FileOperationResultCode? ControllerResult { get; set; }
    }

    public class ListDirectoryResult : FileServiceResult
    {
        /// <summary>
        /// The files listed before the operation ended (complete only on success).
        /// </summary>
        public IList<ControllerFileInformation> Listing { get; } = new List<ControllerFileInformation>();
    }
}
