/*
 * Runs one firmware reprogramming pass on a pool thread: Reprogram connects, sends start, erase,
 * the image blocks and finalize through ReprogramOperator, then waits for the link to drop and
 * reconnects. Each step is raised through ReprogramStatusUpdate as it begins, and
 * StartReprogramAsync adds the closing Succeeded or Failed report with the status. StatusOf turns
 * a failed device answer into a status code, and a connect that gives up yields NO_CONNECTION.
 */
using System.Diagnostics;
using Common.Logging;
using Common.Tools;
using RenviRio.Communication;
using RenviRio.Communication.Connection.Implementations;
using RenviRio.FileOperations;
using RenviRio.Reprogramming.Operators;

namespace RenviRio.Reprogramming
{
    /// <summary>
    /// The steps of a reprogramming run, in the order they are reported.
    /// </summary>
    public enum ReprogramState
    {
        NotStarted,
        Start,
        Connecting,
        Disconnecting,
        Rebooting,
        ErasingSector,
        TransferringReprogrammingData,
        Finalize,
        Succeeded,
        Failed,
    }

    /// <summary>
    /// How a run ended. The failures are named as the app shows them (NO_RESPONSE reads
    /// "No response.").
    /// </summary>
    public enum ReprogramStatusCode
    {
        None,
        Successful,
        NO_CONNECTION,
        NO_RESPONSE,
        IMAGE_REJECTED,
    }

    /// <summary>
    /// Steps before the data transfer report a percentage of 0; from Finalize on, reports carry
    /// 100.
    /// </summary>
    public class ReprogramEventArgs : EventArgs
    {
        public ReprogramEventArgs(ReprogramState currentState, ReprogramStatusCode currentStatus, int percentageComplete)
        {
            CurrentState = currentState;
            CurrentStatus = currentStatus;
            PercentageComplete = percentageComplete;
        }

        public ReprogramState CurrentState { get; }

        /// <summary>
        /// None until the run ends.
        /// </summary>
        public ReprogramStatusCode CurrentStatus { get; }

        /// <summary>
        /// Share of the image transferred, 0 to 100.
        /// </summary>
        public int PercentageComplete { get; }
    }

    public interface IReprogrammer
    {
        /// <summary>
        /// Raised on the run's own thread.
        /// </summary>
        event EventHandler<ReprogramEventArgs> ReprogramStatusUpdate;

        Task<ReprogramStatusCode> StartReprogramAsync(IDeviceConnection device, string fileName, byte[] data);
    }

    /// <summary>
    /// Reprograms a device over its connection: Start, Connecting, Rebooting (the device starts
    /// its loader), ErasingSector, TransferringReprogrammingData (once per percent), Finalize (the
    /// device keeps the image and restarts), Disconnecting, Connecting, Succeeded. The first step
    /// that fails ends the run with Failed and its reason. Times are in milliseconds: each request
    /// waits responseTimeout for its result; connecting tries for connectionAttemptTimeout at a
    /// time (opening the link when it is a closed DeviceConnection), pausing connectionRetryDelay
    /// between tries, and gives up once connectionRetryTimeout has passed.
    /// </summary>
    public class Reprogrammer : IReprogrammer
    {
        private readonly ILog _logger;
        private readonly TimeSpan _responseTimeout;
        private readonly TimeSpan _connectionRetryTimeout;
        private readonly TimeSpan _connectionAttemptTimeout;
        private readonly TimeSpan _connectionRetryDelay;

        public Reprogrammer(ILogProvider logProvider, int responseTimeout, int connectionRetryTimeout, int connectionAttemptTimeout, int connectionRetryDelay)
        {
            _logger = logProvider.GetLogger<Reprogrammer>();
            _responseTimeout = TimeSpan.FromMilliseconds(responseTimeout);
            _connectionRetryTimeout = TimeSpan.FromMilliseconds(connectionRetryTimeout);
            _connectionAttemptTimeout = TimeSpan.FromMilliseconds(connectionAttemptTimeout);
            _connectionRetryDelay = TimeSpan.FromMilliseconds(connectionRetryDelay);
        }

        public event EventHandler<ReprogramEventArgs> ReprogramStatusUpdate;

        public Task<ReprogramStatusCode> StartReprogramAsync(IDeviceConnection device, string fileName, byte[] data)
        {
            // The final report is made here rather than inside Reprogram, so each way Reprogram
            // returns, early failures included, ends with one Succeeded or Failed event.
            return Task.Run(async () =>
            {
                var status = await Reprogram(device, fileName, data);
                if (status == ReprogramStatusCode.Successful)
                    _logger.Info($"Reprogrammed {fileName}");
                else
                    _logger.Warn($"Reprogramming {fileName} failed: {status}");
                // The percentage is 100 on success and 0 on any failure, however much of the image
                // was sent.
                Report(status == ReprogramStatusCode.Successful ? ReprogramState.Succeeded : ReprogramState.Failed, status,
                    status == ReprogramStatusCode.Successful ? 100 : 0);
                return status;
            });
        }

        private async Task<ReprogramStatusCode> Reprogram(IDeviceConnection device, string fileName, byte[] data)
        {
            var steps = new ReprogramOperator(device, _responseTimeout);
            Report(ReprogramState.Start);
            Report(ReprogramState.Connecting);
            if (!await ConnectAsync(device))
                return ReprogramStatusCode.NO_CONNECTION;

            Report(ReprogramState.Rebooting);
            // If Start fails, Erase is skipped and the loop condition, which checks answer, writes
            // no block, so the failure reaches StatusOf below.
            var answer = await steps.StartAsync(fileName, data.Length);
            if (answer == FileOperationResultCode.Success)
            {
                Report(ReprogramState.ErasingSector);
                answer = await steps.EraseAsync();
            }

            var percent = 0;
            // Blocks go in order and the loop stops at the first non-Success answer. A 2500-byte
            // image goes as offsets 0, 1024 and 2048, the last block being 452 bytes. With empty
            // data no block is written and finalize is sent with size 0.
            for (var offset = 0; offset < data.Length && answer == FileOperationResultCode.Success; offset += ReprogramOperator.BlockSize)
            {
                var block = data.AsSpan(offset, Math.Min(ReprogramOperator.BlockSize, data.Length - offset)).ToArray();
                answer = await steps.WriteAsync((uint)offset, block);
                // The long multiplication keeps offset times 100 from overflowing int on large
                // images, and the loop only runs when data.Length is above zero, so the division
                // is safe. For 2500 bytes the three blocks give 40, 81 and 100.
                var done = (int)((offset + block.Length) * 100L / data.Length);
                // A report goes out only when the whole percent changes; with more than 100
                // blocks, several blocks share one percent and one report.
                if (answer == FileOperationResultCode.Success && done != percent)
                    Report(ReprogramState.TransferringReprogrammingData, percentageComplete: percent = done);
            }

            if (answer != FileOperationResultCode.Success)
                return StatusOf(answer);

            // The device drops the link when it restarts after finalizing.
            var dropped = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            // Several disconnect events may arrive, so TrySetResult is used; later ones change
            // nothing.
            EventHandler<bool> onStatus = (_, connected) =>
            {
                if (!connected)
                    dropped.TrySetResult();
            };
            // Subscribing before FinalizeAsync means a drop that comes right after the finalize
            // answer is not missed; the finally block removes the handler on every path, a failed
            // finalize included.
            device.ConnectionStatusChanged += onStatus;
            try
            {
                Report(ReprogramState.Finalize, percentageComplete: 100);
                answer = await steps.FinalizeAsync(data.Length);
                if (answer != FileOperationResultCode.Success)
                    return StatusOf(answer);
                Report(ReprogramState.Disconnecting, percentageComplete: 100);
                // Waits for the drop or connectionAttemptTimeout, whichever comes first; an unseen
                // drop does not fail the run, which goes on to reconnect.
                await Task.WhenAny(dropped.Task, Task.Delay(_connectionAttemptTimeout));
            }
            finally
            {
                device.ConnectionStatusChanged -= onStatus;
            }

            Report(ReprogramState.Connecting, percentageComplete: 100);
            // Success is reported only once the device's connection is back after its restart.
            return await ConnectAsync(device) ? ReprogramStatusCode.Successful : ReprogramStatusCode.NO_CONNECTION;
        }

        private static ReprogramStatusCode StatusOf(FileOperationResultCode answer)
        {
            // Timeout means no answer came and maps to NO_RESPONSE; every other non-Success code
            // maps to IMAGE_REJECTED.
            return answer == FileOperationResultCode.Timeout ? ReprogramStatusCode.NO_RESPONSE : ReprogramStatusCode.IMAGE_REJECTED;
        }

        /// <summary>
        /// Each try polls ConnectionStatus every 50 ms for up to connectionAttemptTimeout. The
        /// overall timeout is checked only after a whole try, so at least one try is made and the
        /// total can run past connectionRetryTimeout. With retry 10000, attempt 3000 and delay
        /// 1000, tries run at 0, 4000 and 8000, and the check at 11000 gives up.
        /// </summary>
        private async Task<bool> ConnectAsync(IDeviceConnection device)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                // Only a DeviceConnection that is not open is opened here; any other
                // IDeviceConnection is just polled.
                if (device is DeviceConnection { IsOpened: false } connection)
                    connection.Open();
                var attempt = Stopwatch.StartNew();
                while (attempt.Elapsed < _connectionAttemptTimeout)
                {
                    if (device.ConnectionStatus)
                        return true;
                    await Task.Delay(50);
                }

                if (watch.Elapsed >= _connectionRetryTimeout)
                    return false;
                _logger.Warn("No connection to the device; trying again");
                await Task.Delay(_connectionRetryDelay);
            }
        }

        private void Report(ReprogramState state, ReprogramStatusCode status = ReprogramStatusCode.None, int percentageComplete = 0)
        {
            // Handlers run synchronously on the run's thread, so a slow handler delays the next
            // step.
            ReprogramStatusUpdate?.Invoke(this, new ReprogramEventArgs(state, status, percentageComplete));
        }
    }
}
