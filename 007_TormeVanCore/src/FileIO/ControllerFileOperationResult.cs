namespace TormeVan.Core.FileIO
{
    /// <summary>
    /// Result of a file operation on the controller; None means the operation has not finished yet.
    /// </summary>
    public enum ControllerFileOperationResult
    {
        None,
        Failed,
        Success,
        Cancelled,
        FileNotFound,
        /// <summary>
        /// The name the diagnostics page reads for Success.
        /// </summary>
        FileTransferSuccessful = Success
    }
}
