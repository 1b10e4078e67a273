using Common.Logging;
using ControllerStandIn;
using RenviRio.Communication;
using RenviRio.Communication.Connection.Implementations;
using RenviRio.Communication.Wifi;
using RenviRio.Communication.Wifi.Adapter;
using RenviRio.FileOperations;
using RenviRio.Reprogramming;
using Xunit;

namespace RenviRio.Tests;

public class FileOperationsTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private readonly ControllerServer _standIn;
    private readonly DeviceConnection _connection;
    private readonly FileService _files;

    public FileOperationsTests()
    {
        _standIn = new ControllerServer(0, _folder);
        _standIn.Start();
        var info = new TcpDeviceConnectionInfo { Address = "127.0.0.1", Port = _standIn.Port, Timeout = TimeSpan.FromSeconds(5) };
        _connection = new DeviceConnection(new TcpSocketAdapter(), info, DeviceConnectionType.Wifi, LogManager.GetLogger<FileOperationsTests>());
        Assert.True(_connection.Open());
        // Waits up to 5 s for the link to report connected after Open.
        Assert.True(SpinWait.SpinUntil(() => _connection.ConnectionStatus, 5000));
        _files = new FileService(new LogProvider(), _connection);
    }

    public void Dispose()
    {
        _connection.Close();
        _standIn.Stop();
        Directory.Delete(_folder, true);
    }

    [Fact]
    public async Task PushedFileIsListedPulledBackEqualAndDeleted()
    {
        // Two full chunks plus 100 bytes, so the transfer ends on a partial chunk.
        var bytes = new byte[2 * FileService.ChunkSize + 100];
        // A fixed seed keeps the data the same on every run.
        new Random(4).NextBytes(bytes);

        var push = await _files.WriteFileAsync("logs/a.bin", new MemoryStream(bytes), default);
        Assert.Equal(FileOperationsErrorCode.Success, push.LocalResult);
        var listed = Assert.Single((await _files.ListDirectoryAsync(default)).Listing);
        // The listing must hold just this file, under its full path and with its full byte length.
        Assert.Equal(("logs/a.bin", (uint)bytes.Length), (listed.Name, listed.Size));

        var pulled = new MemoryStream();
        Assert.Equal(FileOperationsErrorCode.Success, (await _files.ReadFileAsync(listed.Name, pulled, listed.Size, default)).LocalResult);
        Assert.Equal(bytes, pulled.ToArray());

        Assert.Equal(FileOperationsErrorCode.Success, (await _files.RemoveFileAsync(listed.Name, default)).LocalResult);
        Assert.Empty((await _files.ListDirectoryAsync(default)).Listing);
    }

    [Fact]
    public async Task PullOfMissingFileEndsWithReadErrorAndFileNotFound()
    {
        var result = await _files.ReadFileAsync("missing.bin", new MemoryStream(), 10, default);

        Assert.Equal(FileOperationsErrorCode.ReadError, result.LocalResult);
        Assert.Equal(FileOperationResultCode.FileNotFound, result.ControllerResult);
    }

    [Fact]
    public async Task ReprogrammingReportsProgressStoresTheImageAndTheNewVersion()
    {
        var image = new byte[5000];
        new Random(5).NextBytes(image);
        var reprogrammer = new Reprogrammer(new LogProvider(), 2000, 5000, 2000, 100);
        var updates = new List<ReprogramEventArgs>();
        reprogrammer.ReprogramStatusUpdate += (_, e) => updates.Add(e);

        Assert.Equal(ReprogramStatusCode.Successful, await reprogrammer.StartReprogramAsync(_connection, "fw_2.3.4+b00056.hex", image));

        var progress = updates.Where(u => u.CurrentState == ReprogramState.TransferringReprogrammingData).Select(u => u.PercentageComplete).ToList();
        // The exact percentages follow from how the 5000-byte image is split into transfers, so a
        // change there changes this list.
        Assert.Equal(new[] { 20, 40, 61, 81, 100 }, progress);
        Assert.Equal(ReprogramState.Succeeded, updates.Last().CurrentState);
        Assert.Equal(image, File.ReadAllBytes(Path.Combine(_folder, "fw_2.3.4+b00056.hex")));
        // The expected version comes from the file name: 2.3.4 with build b00056 gives 2.3.4.56.
        Assert.Equal("2.3.4.56", _connection.DeviceInformation.ApplicationSoftwareVersion.ToString());
    }

    [Fact]
    public async Task StandInThatStopsAnsweringEndsTheRunWithNoResponse()
    {
        var reprogrammer = new Reprogrammer(new LogProvider(), 300, 1000, 1000, 100);
        var updates = new List<ReprogramEventArgs>();
        reprogrammer.ReprogramStatusUpdate += (_, e) => updates.Add(e);
        _standIn.Execute("mute on");

        Assert.Equal(ReprogramStatusCode.NO_RESPONSE, await reprogrammer.StartReprogramAsync(_connection, "fw_1.0.0+b00001.hex", new byte[10]));
        Assert.Equal((ReprogramState.Failed, ReprogramStatusCode.NO_RESPONSE), (updates.Last().CurrentState, updates.Last().CurrentStatus));
    }

    [Fact]
    public void Crc32CoversStartUpToEnd()
    {
        var data = System.Text.Encoding.ASCII.GetBytes("xx123456789");

        // Starts at offset 2, skipping "xx"; 0xCBF43926 is the standard CRC-32 check value of
        // "123456789", so the end index data.Length is exclusive.
        Assert.Equal(0xCBF43926u, Crc32.calculate_crc32(0xFFFFFFFF, ref data, 2, data.Length));
    }
}
