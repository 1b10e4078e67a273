// A plain stand-in for the controller device (the farm-machine controller the apps reach over
// Wi-Fi): a TCP server on 127.0.0.1 that speaks the RenviRio library's own packets. It keeps a
// table of parameter values by id, answers device-information and parameter reads, stores
// parameter writes, keeps a folder as its file system (ControllerFiles), takes firmware, and
// takes typed commands. It computes nothing a machine would.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using RenviRio.FileOperations.Transactions;
using RenviRio.Parameters;
using RenviRio.Protocol;
using RenviRio.Protocol.Messages;
using RenviRio.Protocol.Messages.DataPages;
using RenviRio.Protocol.Parameters;
using Sd7Id = Velmezo.SD7.Parameters.Common.ParameterId;
using TormeVanId = TormeVan.Parameters.Common.ParameterId;

namespace ControllerStandIn
{
    public class ControllerServer
    {
        private readonly ConcurrentDictionary<ushort, byte[]> _values = new ConcurrentDictionary<ushort, byte[]>();
        private readonly TcpListener _listener;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private readonly ControllerFiles _files;
        // mirror FROM TO: a value the link sets under FROM is stored under TO as well.
        private readonly ConcurrentDictionary<ushort, ushort> _mirrors = new ConcurrentDictionary<ushort, ushort>();
        private readonly ConcurrentDictionary<ushort, byte> _rejects = new ConcurrentDictionary<ushort, byte>();

        /// <summary>
        /// Port 0 takes a free port; Port tells which after Start. filesFolder is the controller's
        /// file system (made if missing); without it, file and reprogramming requests fail.
        /// </summary>
        public ControllerServer(int port, string filesFolder = null)
        {
            _files = new ControllerFiles(filesFolder);
            _listener = new TcpListener(IPAddress.Loopback, port);
            foreach (var id in Enum.GetValues<Sd7Id>().Select(i => (int)i).Concat(Enum.GetValues<TormeVanId>().Select(i => (int)i)))
            {
                _values[(ushort)id] = new byte[4];
            }
        }

        public int Port { get; private set; }

        /// <summary>
        /// What the stand-in answers to a device-information request.
        /// </summary>
        public DeviceInformation Identity { get; } = new DeviceInformation { DeviceName = "ControllerStandIn", SerialNumber = "0" };

        /// <summary>
        /// While true the stand-in keeps its links but answers nothing.
        /// </summary>
        public bool Muted { get; set; }

        public void Start()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops listening and drops every connected client.
        /// </summary>
        public void Stop()
        {
            _listener.Stop();
            lock (_clients)
            {
                _clients.ForEach(c => c.Close());
                _clients.Clear();
            }
        }

        /// <summary>
        /// The stored value of a parameter, null for an id it has never held.
        /// </summary>
        public byte[] GetValue(ushort id) => _values.TryGetValue(id, out var value) ? value : null;

        /// <summary>
        /// Runs one command and returns its answer:
        /// set ID VALUE (VALUE: a whole number, the raw wire value, in the width the id already
        /// has or 4 bytes; 0x followed by hex bytes; or text, stored NUL-terminated),
        /// set ID@N VALUE (VALUE, a number in 4 bytes, written at byte N of a structured value,
        /// which grows with zeros to hold it),
        /// show ID, device name|serial|part|platform|version VALUE, mute on|off, mirror FROM TO (a
        /// value the link sets under FROM is stored under TO too), reject ID CODE (a set of ID is answered
        /// with result CODE and not stored, as a controller refusing it; CODE 0 accepts again). ID is a
        /// number or an id name.
        /// Empty lines and lines starting with # give null.
        /// </summary>
        public string Execute(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith('#'))
                return null;
            switch (parts[0])
            {
                case "set" when parts.Length == 3 && parts[1].Split('@') is [var name, var at] && TryParseId(name, out var id) && int.TryParse(at, out var offset):
                    var part = ParseValue(parts[2], 4);
                    var whole = GetValue(id) ?? Array.Empty<byte>();
                    Array.Resize(ref whole, Math.Max(whole.Length, offset + part.Length));
                    part.CopyTo(whole, offset);
                    _values[id] = whole;
                    return Show(id);
                case "set" when parts.Length == 3 && TryParseId(parts[1], out var id):
                    _values[id] = ParseValue(parts[2], GetValue(id)?.Length ?? 0);
                    return Show(id);
                case "show" when parts.Length == 2 && TryParseId(parts[1], out var id):
                    return Show(id);
                case "device" when parts.Length == 3:
                    return SetIdentity(parts[1], parts[2]);
                case "mirror" when parts.Length == 3 && TryParseId(parts[1], out var from) && TryParseId(parts[2], out var to):
                    _mirrors[from] = to;
                    return $"{from} -> {to}";
                case "reject" when parts.Length == 3 && TryParseId(parts[1], out var id) && byte.TryParse(parts[2], out var code):
                    _rejects[id] = code;
                    return $"{id} answers {code}";
                case "mute" when parts.Length == 2:
                    Muted = parts[1] == "on";
                    return Muted ? "muted" : "answering";
                default:
                    return "commands: set ID VALUE | set ID@N VALUE | show ID | device name|serial|part|platform|version VALUE | mute on|off | mirror FROM TO | reject ID CODE";
            }
        }

        private static bool TryParseId(string text, out ushort id)
        {
            if (ushort.TryParse(text, out id))
                return true;
            if (Enum.TryParse<Sd7Id>(text, out var sd7))
                id = (ushort)sd7;
            else if (Enum.TryParse<TormeVanId>(text, out var tormeVan))
                id = (ushort)tormeVan;
            else
                return false;
            return true;
        }

        private static byte[] ParseValue(string text, int width)
        {
            if (text.StartsWith("0x"))
                return Convert.FromHexString(text.Substring(2));
            if (long.TryParse(text, out var number))
                return RawValue.Encode(number, width is >= 1 and <= 8 ? width : 4);
            return Encoding.UTF8.GetBytes(text + '\0');
        }

        private string Show(ushort id)
        {
            var value = GetValue(id);
            if (value == null)
                return $"{id}: no value";
            var text = value.TakeWhile(b => b != 0).ToArray();
            var number = value.Length <= 8 ? $" = {RawValue.Decode(value, true)}" : string.Empty;
            return $"{id}: 0x{Convert.ToHexString(value)}{number}"
                + (text.Length > 0 && text.All(b => b is >= 0x20 and < 0x7F) ? $" \"{Encoding.ASCII.GetString(text)}\"" : string.Empty);
        }

        private string SetIdentity(string field, string value)
        {
            switch (field)
            {
                case "name": Identity.DeviceName = value; break;
                case "serial": Identity.SerialNumber = value; break;
                case "part": Identity.PartNumber = uint.Parse(value); break;
                case "platform": Identity.HardwarePlatform = Enum.Parse<HardwarePlatForm>(value); break;
                case "version":
                    var v = value.Split('.').Select(ushort.Parse).Concat(new ushort[4]).ToArray();
                    Identity.ApplicationSoftwareVersion = new SoftwareVersion { Major = v[0], Minor = v[1], Patch = v[2], Build = v[3] };
                    break;
                default: return $"unknown device field {field}";
            }

            return $"device {field} = {value}";
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    lock (_clients)
                        _clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Stop ended the listener.
            }
        }

        private void Serve(TcpClient client)
        {
            var reader = new PacketReader();
            var buffer = new byte[2048];
            try
            {
                var stream = client.GetStream();
                int count;
                var restart = false;
                while (!restart && (count = stream.Read(buffer)) > 0)
                {
                    for (var i = 0; i < count; i++)
                    {
                        var packet = reader.Push(buffer[i]);
                        var answer = packet is { CrcValid: true } && !Muted ? Answer(packet) : null;
                        if (answer != null)
                            stream.Write(answer.Bytes);
                        // With a new image the controller restarts: it drops the link.
                        restart |= answer is { Type: PacketType.ReprogramFinalizeResult } && answer.Payload[0] == 0;
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // The client went away or Stop closed it.
            }

            client.Close();
        }

        private Packet Answer(Packet request)
        {
            switch (request.Type)
            {
                case PacketType.DeviceInfo:
                    return new Packet(PacketType.DeviceInfoResult, request.Address, Identity.ToBytes());
                case PacketType.ParamRd:
                case PacketType.ParamExtRd:
                    var read = new ParameterResultFormatter(request.Type == PacketType.ParamRd ? PacketType.ParamRdResult : PacketType.ParamExtRdResult);
                    read.CreatePacket(request.Address);
                    foreach (var id in ParameterRequestParser.GetRequestedIds(request))
                    {
                        var value = GetValue(id);
                        read.Add(id, value == null ? ParameterResultCode.Other : ParameterResultCode.Success, value);
                    }

                    read.CompletePacket();
                    return read.Packet;
                case PacketType.SetParam:
                    var set = new ParameterResultFormatter(PacketType.SetParamResult);
                    set.CreatePacket(request.Address);
                    foreach (var (id, value) in ParameterRequestParser.GetSetValues(request))
                    {
                        if (_rejects.TryGetValue(id, out var code) && code != 0)
                        {
                            set.Add(id, (ParameterResultCode)code, null);
                            continue;
                        }
                        _values[id] = value;
                        if (_mirrors.TryGetValue(id, out var mirror))
                            _values[mirror] = value;
                        set.Add(id, ParameterResultCode.Success, null);
                    }

                    set.CompletePacket();
                    return set.Packet;
                case PacketType.FileList:
                case PacketType.FileRead:
                case PacketType.FileWrite:
                case PacketType.FileDelete:
                case PacketType.ReprogramStart:
                case PacketType.ReprogramErase:
                case PacketType.ReprogramData:
                case PacketType.ReprogramFinalize:
                    var fileRequest = TransactionRequest.FromPacket(request);
                    return fileRequest == null ? null : _files.Answer(fileRequest, Identity).ToPacket(request.Address);
                default:
                    return null;
            }
        }
    }
}
