/*
 * Round-trips farm data through the serializer, with a logger that discards output, and checks how
 * it fails on bad or cut-short input.
 */
using Common.Logging;
using Common.Logging.Simple;
using Common.Tools;
using TormeVan.Common.DataModels;
using TormeVan.Common.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using Xunit;

namespace TormeVan.Common.Tests;

public class SerializerTests
{
    private class NoLogs : ILogProvider
    {
        public ILog GetLogger<T>() => new NoOpLogger();
    }

    private static readonly VelmezoSerializer Serializer = new(new NoLogs());

    /// <summary>
    /// Writes to a memory stream, rewinds it and reads the same type back. Without the rewind, the
    /// read would start at the end of the stream.
    /// </summary>
    private static T RoundTrip<T>(T value) where T : class
    {
        using var stream = new MemoryStream();
        Serializer.Serialize(stream, value);
        stream.Position = 0;
        return Serializer.Deserialize<T>(stream);
    }

    [Fact]
    public void A_load_and_a_queued_operation_read_back_equal()
    {
        var load = new Load
        {
            Id = Guid.NewGuid(), Weight = 12345.678, CropName = "Corn", CropDensity = 56, CropMoisture = 15.5,
            StartDateTime = new DateTime(2024, 9, 1, 8, 0, 0), ParentTruckId = Guid.NewGuid(), Deleted = true,
        };
        Assert.Equal(load, RoundTrip(load));

        var queue = new PendingOperations { PendingList = { new FarmOperation(FarmOperationType.Edit, new Crop { Id = Guid.NewGuid(), Name = "Oats" }) } };
        // IsType checks that the entry read back keeps its FarmOperation type, and not only its
        // base type.
        var operation = Assert.IsType<FarmOperation>(Assert.Single(RoundTrip(queue).PendingList));
        Assert.Equal((FarmOperationType.Edit, FarmObjectType.Crop, "Oats"), (operation.OperationType, operation.FarmObjectType, operation.Crop.Name));
        // The operation's Id survives the round trip, so a queued entry can still be matched after
        // reloading.
        Assert.Equal(queue.PendingList[0].Id, operation.Id);
    }

    [Fact]
    public void A_bad_stream_raises_VelmezoDeserializationException()
    {
        using var stream = new MemoryStream(new byte[] { 0x0A, 0xFF, 0xFF, 0x01 });
        Assert.Throws<VelmezoDeserializationException>(() => Serializer.Deserialize<Load>(stream));
    }

    [Fact]
    public void A_data_log_cut_short_returns_false_and_keeps_the_entry_read_before()
    {
        // One entry of 2 bytes (date = 7), then one announcing 16 bytes with only 2 present.
        using var stream = new MemoryStream(new byte[] { 0x02, 0x00, 0x10, 0x07, 0x10, 0x00, 0x01, 0x02 });
        var entries = new List<DataLogEntry>();
        // The reader returns false for the cut-short second entry, but the list passed by ref
        // keeps the first, complete entry.
        Assert.False(Serializer.DeserializeDataLogsFromStream(stream, ref entries));
        Assert.Equal(7u, Assert.Single(entries).date);
    }
}
