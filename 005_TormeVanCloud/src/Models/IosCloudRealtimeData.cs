/*
 * Holds the totals the cloud pushes, one entry per field, truckload or bin keyed by its id. Weight
 * and volume are nullable, so a total may be absent. Each of the three lists starts empty rather
 * than null.
 */
namespace TormeVan.Cloud.Models;

/// <summary>The accumulated totals the cloud pushes while it receives unloads.</summary>
public class IosCloudRealtimeData
{
    public DateTime Timestamp { get; set; }
    public List<AccumulatedFieldTotalsResponse> Fields { get; set; } = new();
    public List<AccumulatedTruckloadTotalsResponse> Truckloads { get; set; } = new();
    public List<AccumulatedBinTotalsResponse> Bins { get; set; } = new();
}

public class AccumulatedFieldTotalsResponse
{
    public Guid FieldId { get; set; }
    public decimal? AccumulatedWeight { get; set; }
    public decimal? AccumulatedVolume { get; set; }
}

public class AccumulatedTruckloadTotalsResponse
{
    public Guid TruckloadId { get; set; }
    public decimal? AccumulatedWeight { get; set; }
    public decimal? AccumulatedVolume { get; set; }
}

public class AccumulatedBinTotalsResponse
{
    public Guid BinId { get; set; }
    public decimal? AccumulatedWeight { get; set; }
    public decimal? AccumulatedVolume { get; set; }
}
