using RenviRio.Communication;
using RenviRio.FileOperations;
using RenviRio.FileOperations.Transactions;
using RenviRio.Protocol;

namespace RenviRio.Reprogramming.Operators
{
    /// <summary>
    /// Sends the requests of one reprogramming run to a device, each as a transaction that waits
    /// for its result up to the response timeout. Every step returns the device's answer, or
    /// Timeout when none came.
    /// </summary>
    public class ReprogramOperator
    {
        public const int BlockSize = 1024;
        private readonly IDeviceConnection _device;
        private readonly TimeSpan _responseTimeout;

        public ReprogramOperator(IDeviceConnection device, TimeSpan responseTimeout)
        {
            _device = device;
            _responseTimeout = responseTimeout;
        }

        /// <summary>
        /// The device starts its loader for an image of the name and size.
        /// </summary>
        public Task<FileOperationResultCode> StartAsync(string fileName, int size) => RequestAsync(PacketType.ReprogramStart, (uint)size, fileName);

        public Task<FileOperationResultCode> EraseAsync() => RequestAsync(PacketType.ReprogramErase, 0);

        /// <summary>
        /// One block of the image, at its offset; blocks go in order.
        /// </summary>
        public Task<FileOperationResultCode> WriteAsync(uint offset, byte[] block) => RequestAsync(PacketType.ReprogramData, offset, body: block);

        /// <summary>
        /// The device keeps the image of this size and restarts with it, dropping the link.
        /// </summary>
        public Task<FileOperationResultCode> FinalizeAsync(int size) => RequestAsync(PacketType.ReprogramFinalize, (uint)size);

        private async Task<FileOperationResultCode> RequestAsync(PacketType type, uint position, string name = null, byte[] body = null)
        {
            var request = new TransactionRequest { Type = type, Position = position, Name = name, Body = body };
            var answer = await Transaction.RunAsync(_device, request, _responseTimeout, CancellationToken.None);
            return answer?.Code ?? FileOperationResultCode.Timeout;
        }
    }
}
