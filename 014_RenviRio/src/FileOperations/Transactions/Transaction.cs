using System.Text;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace RenviRio.FileOperations.Transactions
{
    /// <summary>
    /// A file or reprogramming request. Payload: position (4 bytes, little endian: an offset, a
    /// start index or a size, as the type says), name (1-byte length and UTF-8 text), body.
    /// </summary>
    public class TransactionRequest
    {
        public PacketType Type { get; set; }

        public uint Position { get; set; }

        public string Name { get; set; } = string.Empty;

        public byte[] Body { get; set; } = Array.Empty<byte>();

        public Packet ToPacket(byte address)
        {
            var name = Encoding.UTF8.GetBytes(Name ?? string.Empty).Take(byte.MaxValue).ToArray();
            var payload = BitConverter.GetBytes(Position).Append((byte)name.Length).Concat(name).Concat(Body ?? Array.Empty<byte>());
            return new Packet(Type, address, payload.ToArray());
        }

        /// <summary>
        /// Null when the payload is shorter than its header says.
        /// </summary>
        public static TransactionRequest FromPacket(Packet packet)
        {
            var p = packet.Payload;
            if (p.Length < 5 || p.Length < 5 + p[4])
                return null;
            return new TransactionRequest
            {
                Type = packet.Type,
                Position = BitConverter.ToUInt32(p, 0),
                Name = Encoding.UTF8.GetString(p, 5, p[4]),
                Body = p.AsSpan(5 + p[4]).ToArray(),
            };
        }

        /// <summary>
        /// The answer to this request: the result type (the request's plus one), the same position.
        /// </summary>
        public TransactionResult CreateResult(FileOperationResultCode code, byte[] body = null)
        {
            return new TransactionResult { Type = Type + 1, Code = code, Position = Position, Body = body ?? Array.Empty<byte>() };
        }
    }

    /// <summary>
    /// The answer to a TransactionRequest. Payload: result code (1 byte), the request's position
    /// (4 bytes, little endian), body.
    /// </summary>
    public class TransactionResult
    {
        public PacketType Type { get; set; }

        public FileOperationResultCode Code { get; set; }

        public uint Position { get; set; }

        public byte[] Body { get; set; } = Array.Empty<byte>();

        public Packet ToPacket(byte address)
        {
            var payload = new[] { (byte)Code }.Concat(BitConverter.GetBytes(Position)).Concat(Body ?? Array.Empty<byte>());
            return new Packet(Type, address, payload.ToArray());
        }

        /// <summary>
        /// Null when the payload is shorter than the code and position.
        /// </summary>
        public static TransactionResult FromPacket(Packet packet)
        {
            var p = packet.Payload;
            return p.Length < 5
                ? null
                : new TransactionResult { Type = packet.Type, Code = (FileOperationResultCode)p[0], Position = BitConverter.ToUInt32(p, 1), Body = p.AsSpan(5).ToArray() };
        }
    }

    public static class Transaction
    {
        /// <summary>
        /// Sends the request and waits for its result (same position). Null when the link is not
        /// open or no result came within the timeout; cancelling throws OperationCanceledException.
        /// </summary>
        public static async Task<TransactionResult> RunAsync(IDeviceConnection connection, TransactionRequest request, TimeSpan timeout, CancellationToken cancellationToken)
        {
            var answer = new TaskCompletionSource<TransactionResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            PacketReceivedEventHandler onPacket = (_, args) =>
            {
                var packet = args.ReceivedPacket.Packet;
                var result = packet.Type == request.Type + 1 ? TransactionResult.FromPacket(packet) : null;
                if (result != null && result.Position == request.Position)
                    answer.TrySetResult(result);
            };
            connection.PacketReceived += onPacket;
            try
            {
                if (!connection.Send(request.ToPacket(connection.Address)))
                    return null;
                var first = await Task.WhenAny(answer.Task, Task.Delay(timeout, cancellationToken));
                cancellationToken.ThrowIfCancellationRequested();
                return first == answer.Task ? answer.Task.Result : null;
            }
            catch (InvalidOperationException)
            {
                // The link is not open.
                return null;
            }
            finally
            {
                connection.PacketReceived -= onPacket;
            }
        }
    }

    /// <summary>
    /// The body of a FileListResult: the number of files on the controller (2 bytes, little
    /// endian), then per file its name (1-byte length and UTF-8 text), size (4 bytes) and
    /// timestamp (8 bytes, Unix seconds). A result holds the files from the request's start index
    /// on, as many as the controller sends at once.
    /// </summary>
    public static class FileListing
    {
        public static byte[] Encode(int total, IEnumerable<ControllerFileInformation> files)
        {
            var bytes = new List<byte>(BitConverter.GetBytes((ushort)total));
            foreach (var file in files)
            {
                var name = Encoding.UTF8.GetBytes(file.Name).Take(byte.MaxValue).ToArray();
                bytes.Add((byte)name.Length);
                bytes.AddRange(name);
                bytes.AddRange(BitConverter.GetBytes(file.Size));
                bytes.AddRange(BitConverter.GetBytes(new DateTimeOffset(file.Timestamp.ToUniversalTime()).ToUnixTimeSeconds()));
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Reads the files up to the first one that is cut short.
        /// </summary>
        public static IList<ControllerFileInformation> Decode(byte[] body, out int total)
        {
            var files = new List<ControllerFileInformation>();
            total = body.Length < 2 ? 0 : BitConverter.ToUInt16(body, 0);
            var i = 2;
            while (i < body.Length && i + 1 + body[i] + 12 <= body.Length)
            {
                var length = body[i];
                files.Add(new ControllerFileInformation
                {
                    Name = Encoding.UTF8.GetString(body, i + 1, length),
                    Size = BitConverter.ToUInt32(body, i + 1 + length),
                    Timestamp = DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToInt64(body, i + 5 + length)).UtcDateTime,
                });
                i += 1 + length + 12;
            }

            return files;
        }
    }
}
