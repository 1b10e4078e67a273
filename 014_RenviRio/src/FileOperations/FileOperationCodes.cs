namespace RenviRio.FileOperations
{
    /// <summary>
    /// What the controller answered to a file or reprogramming request: the first byte of every
    /// result.
    /// </summary>
    public enum FileOperationResultCode : byte
    {
        Success = 0,
        FileNotFound = 1,
        Error = 2,

        /// <summary>
        /// No answer came in time; a controller never sends it.
        /// </summary>
        Timeout = 3,
    }

    /// <summary>
    /// How a file operation of the file service ended on this side.
    /// </summary>
    public enum FileOperationsErrorCode
    {
        Success,

        /// <summary>
        /// The directory listing failed.
        /// </summary>
        GenericError,
        ReadError,
        WriteError,
        DeleteError,
        Cancelled,
    }

    /// <summary>
    /// One file in the controller's directory listing.
    /// </summary>
    public class ControllerFileInformation
    {
        /// <summary>
        /// The path below the controller's root, folders separated by '/'.
        /// </summary>
        public string Name { get; set; }

        public uint Size { get; set; }

        /// <summary>
        /// When the controller last changed the file, UTC (whole seconds).
        /// </summary>
        public DateTime Timestamp { get; set; }
    }
}

namespace RenviRio.FileOperations
{
    /// <summary>
    /// A file in a local folder: its name, full path, time and size.
    /// </summary>
    public class FileInformation
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public DateTime DateTime { get; set; }

        public long Size { get; set; }
    }

    /// <summary>
    /// A finished directory listing of the controller: the files and how the listing ended.
    /// </summary>
    public class ListDirectoryResultEventArgs : EventArgs
    {
        public ListDirectoryResultEventArgs(List<ControllerFileInformation> listing, FileOperationsErrorCode? localResult, FileOperationResultCode? controllerResult)
        {
            Listing = listing;
            LocalResult = localResult;
            ControllerResult = controllerResult;
        }

        public List<ControllerFileInformation> Listing { get; }

        public FileOperationsErrorCode? LocalResult { get; }

        public FileOperationResultCode? ControllerResult { get; }
    }
}
