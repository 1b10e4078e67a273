/*
 * Runs file operations over one device connection as chains of request and answer transactions.
 * Each public method passes a lambda to RunAsync. RunAsync takes the operation lock, maps the
 * lambda's true or false to Success or the operation's error code, turns cancellation into
 * Cancelled and logs any result other than Success. Each step goes through RequestAsync, which
 * runs one Transaction with a five-second timeout, records the controller's code and returns the
 * answer only on Success, so a null ends the lambda with failure. Listing pages by the count
 * already held; reading and writing step by offset in 1024-byte chunks.
 */
using Common.Logging;
using Common.Tools;
using RenviRio.Communication;
using RenviRio.FileOperations.Common;
using RenviRio.FileOperations.Transactions;
using RenviRio.Protocol;

namespace RenviRio.FileOperations
{
    /// <summary>
    /// The controller's file system over its device connection. Every result carries LocalResult
    /// (Success, the operation's error code, or Cancelled) and the controller's last answer.
    /// </summary>
    public interface IFileService
    {
        Task<ListDirectoryResult> ListDirectoryAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Reads size bytes of the file into destination.
        /// </summary>
        Task<FileServiceResult> ReadFileAsync(string fileName, Stream destination, uint size, CancellationToken cancellationToken);

        /// <summary>
        /// Writes the source from its position to its end as the file, replacing what was there.
        /// </summary>
        Task<FileServiceResult> WriteFileAsync(string fileName, Stream source, CancellationToken cancellationToken);

        Task<FileServiceResult> RemoveFileAsync(string fileName, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Moves files in chunks of ChunkSize bytes, one request at a time: each request waits for
    /// its result up to the response timeout, and one operation runs at a time.
    /// </summary>
    public class FileService : IFileService
    {
        /// <summary>
        /// A read asks for at most this many bytes per request, and a write sends at most this
        /// many. A write chunk shorter than this marks the end of the file.
        /// </summary>
        public const int ChunkSize = 1024;
        private static readonly TimeSpan ResponseTimeout = TimeSpan.FromSeconds(5);
        private readonly IDeviceConnection _connection;
        private readonly ILog _logger;
        /// <summary>
        /// Holds one permit, so a second operation of this service waits in RunAsync until the
        /// first one finishes.
        /// </summary>
        private readonly SemaphoreSlim _operationLock = new SemaphoreSlim(1, 1);

        public FileService(ILogProvider logProvider, IDeviceConnection deviceConnection)
        {
            _logger = logProvider.GetLogger<FileService>();
            _connection = deviceConnection;
        }

        public Task<ListDirectoryResult> ListDirectoryAsync(CancellationToken cancellationToken)
        {
            return RunAsync<ListDirectoryResult>(FileOperationsErrorCode.GenericError, "List directory", cancellationToken, async result =>
            {
                var total = 0;
                do
                {
                    // Position asks for the listing from the number of files already held. For
                    // example, after 20 files the next request starts at 20.
                    var answer = await RequestAsync(result, new TransactionRequest { Type = PacketType.FileList, Position = (uint)result.Listing.Count }, cancellationToken);
                    // total is taken from every answer. A missing answer or an undecodable body
                    // gives null and ends the listing with GenericError.
                    var files = answer == null ? null : FileListing.Decode(answer.Body, out total);
                    // An empty page while fewer than total files are held means no progress, so
                    // the loop stops instead of asking forever.
                    if (files == null || files.Count == 0 && result.Listing.Count < total)
                        return false;
                    foreach (var file in files)
                    {
                        result.Listing.Add(file);
                    }
                }
                while (result.Listing.Count < total);

                return true;
            });
        }

        public Task<FileServiceResult> ReadFileAsync(string fileName, Stream destination, uint size, CancellationToken cancellationToken)
        {
            return RunAsync<FileServiceResult>(FileOperationsErrorCode.ReadError, $"Read {fileName}", cancellationToken, async result =>
            {
                uint offset = 0;
                do
                {
                    // Example: a size of 2500 gives chunks of 1024, 1024 and 452. Because this is
                    // a do loop, a size of 0 still sends one request, for 0 bytes.
                    var count = (ushort)Math.Min(ChunkSize, size - offset);
                    // The count goes into the body as the two bytes that BitConverter gives for a
                    // ushort.
                    var request = new TransactionRequest { Type = PacketType.FileRead, Position = offset, Name = fileName, Body = BitConverter.GetBytes(count) };
                    var answer = await RequestAsync(result, request, cancellationToken);
                    // An empty chunk before the end: the file is shorter than size.
                    if (answer == null || answer.Body.Length == 0 && count > 0)
                        return false;
                    await destination.WriteAsync(answer.Body, cancellationToken);
                    // The offset advances by what came back, not by what was asked, so the next
                    // request asks for whatever is still missing.
                    offset += (uint)answer.Body.Length;
                }
                while (offset < size);

                return true;
            });
        }

        public Task<FileServiceResult> WriteFileAsync(string fileName, Stream source, CancellationToken cancellationToken)
        {
            return RunAsync<FileServiceResult>(FileOperationsErrorCode.WriteError, $"Write {fileName}", cancellationToken, async result =>
            {
                // The first chunk (at offset 0, empty for an empty file) makes the controller
                // start the file anew.
                var buffer = new byte[ChunkSize];
                uint offset = 0;
                int count;
                do
                {
                    // With end-of-stream not treated as an error, the buffer is filled unless the
                    // stream ends, so a count below ChunkSize happens only at the end.
                    count = await source.ReadAtLeastAsync(buffer, ChunkSize, false, cancellationToken);
                    // The range copies the bytes, so each request gets a body of its own while
                    // buffer is reused.
                    var request = new TransactionRequest { Type = PacketType.FileWrite, Position = offset, Name = fileName, Body = buffer[..count] };
                    if (await RequestAsync(result, request, cancellationToken) == null)
                        return false;
                    // Example: a 2048-byte source sends two full chunks and then an empty one at
                    // offset 2048, and the empty chunk ends the loop.
                    offset += (uint)count;
                }
                while (count == ChunkSize);

                return true;
            });
        }

        public Task<FileServiceResult> RemoveFileAsync(string fileName, CancellationToken cancellationToken)
        {
            return RunAsync<FileServiceResult>(FileOperationsErrorCode.DeleteError, $"Remove {fileName}", cancellationToken, async result =>
                await RequestAsync(result, new TransactionRequest { Type = PacketType.FileDelete, Name = fileName }, cancellationToken) != null);
        }

        private async Task<T> RunAsync<T>(FileOperationsErrorCode failure, string description, CancellationToken cancellationToken, Func<T, Task<bool>> operation)
            where T : FileServiceResult, new()
        {
            var result = new T();
            try
            {
                // The wait is inside the try, so a cancellation while waiting also gives
                // Cancelled. Release sits in the inner finally, which is reached only once the
                // lock is held.
                await _operationLock.WaitAsync(cancellationToken);
                try
                {
                    result.LocalResult = await operation(result) ? FileOperationsErrorCode.Success : failure;
                }
                finally
                {
                    _operationLock.Release();
                }
            }
            catch (OperationCanceledException)
            {
                // ControllerResult keeps whatever the last answer set before the cancellation.
                result.LocalResult = FileOperationsErrorCode.Cancelled;
            }

            if (result.LocalResult != FileOperationsErrorCode.Success)
                _logger.Warn($"{description}: {result.LocalResult}, controller answered {result.ControllerResult?.ToString() ?? "nothing"}");
            return result;
        }

        /// <summary>
        /// The result when the controller answered Success; null otherwise.
        /// </summary>
        private async Task<TransactionResult> RequestAsync(FileServiceResult result, TransactionRequest request, CancellationToken cancellationToken)
        {
            var answer = await Transaction.RunAsync(_connection, request, ResponseTimeout, cancellationToken);
            // A missing answer sets ControllerResult to null, replacing any earlier code. A code
            // other than Success is kept for the log and the caller.
            result.ControllerResult = answer?.Code;
            return answer?.Code == FileOperationResultCode.Success ? answer : null;
        }
    }
}
