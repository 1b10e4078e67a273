// Part of the controller stand-in: a folder as the controller's file system (list, read, write,
// delete), and the firmware image that a reprogramming run sends, kept in that folder. It
// computes nothing a machine would; the new software version is taken from the image's name.
using System.Text.RegularExpressions;
using RenviRio.FileOperations;
using RenviRio.FileOperations.Transactions;
using RenviRio.Protocol;
using RenviRio.Protocol.Messages.DataPages;

namespace ControllerStandIn
{
    public class ControllerFiles
    {
        private const int ListPage = 16;
        private readonly string _folder;
        private readonly MemoryStream _image = new MemoryStream();
        private string _imageName;

        /// <summary>
        /// Without a folder every request is answered with Error.
        /// </summary>
        public ControllerFiles(string folder)
        {
            _folder = folder;
            if (folder != null)
                Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// The result of a file or reprogramming request. A finalized image is stored under its
        /// name, and a version in the name (1.2.3+b00045 or 1.2.3-branch+b00045) becomes the
        /// identity's software version.
        /// </summary>
        public TransactionResult Answer(TransactionRequest request, DeviceInformation identity)
        {
            if (_folder == null)
                return request.CreateResult(FileOperationResultCode.Error);
            var path = Path.Combine(_folder, request.Name);
            switch (request.Type)
            {
                case PacketType.FileList:
                    var files = Directory.EnumerateFiles(_folder, "*", SearchOption.AllDirectories).Order().Select(f => new FileInfo(f)).ToList();
                    var page = files.Skip((int)request.Position).Take(ListPage).Select(f => new ControllerFileInformation
                    {
                        Name = Path.GetRelativePath(_folder, f.FullName).Replace('\\', '/'),
                        Size = (uint)f.Length,
                        Timestamp = f.LastWriteTimeUtc,
                    });
                    return request.CreateResult(FileOperationResultCode.Success, FileListing.Encode(files.Count, page));
                case PacketType.FileRead when File.Exists(path):
                    using (var file = File.OpenRead(path))
                    {
                        file.Position = Math.Min(request.Position, file.Length);
                        var data = new byte[BitConverter.ToUInt16(request.Body)];
                        return request.CreateResult(FileOperationResultCode.Success, data[..file.ReadAtLeast(data, data.Length, false)]);
                    }
                case PacketType.FileWrite:
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    using (var file = new FileStream(path, request.Position == 0 ? FileMode.Create : FileMode.OpenOrCreate))
                    {
                        file.Position = request.Position;
                        file.Write(request.Body);
                    }

                    return request.CreateResult(FileOperationResultCode.Success);
                case PacketType.FileDelete when File.Exists(path):
                    File.Delete(path);
                    return request.CreateResult(FileOperationResultCode.Success);
                case PacketType.FileRead:
                case PacketType.FileDelete:
                    return request.CreateResult(FileOperationResultCode.FileNotFound);
                case PacketType.ReprogramStart:
                    _imageName = request.Name;
                    _image.SetLength(0);
                    return request.CreateResult(FileOperationResultCode.Success);
                case PacketType.ReprogramErase:
                    _image.SetLength(0);
                    return request.CreateResult(FileOperationResultCode.Success);
                case PacketType.ReprogramData when _imageName != null && request.Position == _image.Length:
                    _image.Write(request.Body);
                    return request.CreateResult(FileOperationResultCode.Success);
                case PacketType.ReprogramFinalize when _imageName != null && request.Position == _image.Length:
                    File.WriteAllBytes(Path.Combine(_folder, _imageName), _image.ToArray());
                    var version = Regex.Match(_imageName, @"(\d+)\.(\d+)\.(\d+)(?:-[^+]*)?\+b(\d+)");
                    if (version.Success)
                    {
                        var v = version.Groups.Values.Skip(1).Select(g => ushort.Parse(g.Value)).ToArray();
                        identity.ApplicationSoftwareVersion = new SoftwareVersion { Major = v[0], Minor = v[1], Patch = v[2], Build = v[3] };
                    }

                    _imageName = null;
                    return request.CreateResult(FileOperationResultCode.Success);
                default:
                    return request.CreateResult(FileOperationResultCode.Error);
            }
        }
    }
}
