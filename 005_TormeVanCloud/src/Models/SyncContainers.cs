using Newtonsoft.Json;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Cloud.Models;

/// <summary>
/// What the cart sends on a sync: its records the cloud lacks or holds in another version, and
/// for each type the ids the cloud holds that the cart no longer has.
/// </summary>
public class DataSyncContainer
{
    public List<Client> ClientChecksums { get; set; }
    public List<Guid> DeletedClients { get; set; }
    public List<Farm> FarmChecksums { get; set; }
    public List<Guid> DeletedFarms { get; set; }
    public List<Field> FieldChecksums { get; set; }
    public List<Guid> DeletedFields { get; set; }
    public List<Truck> TruckChecksums { get; set; }
    public List<Guid> DeletedTrucks { get; set; }
    public List<Bin> BinChecksums { get; set; }
    public List<Guid> DeletedBins { get; set; }
    public List<Crop> CropChecksums { get; set; }
    public List<Guid> DeletedCrops { get; set; }
    public List<MoistureOffset> CropMoistureOffsetChecksums { get; set; }
    public List<Guid> DeletedCropMoistureOffsets { get; set; }
    public List<Unload> UnloadChecksums { get; set; }
    public List<Guid> DeletedUnloads { get; set; }
    public List<Transfer> TransferChecksums { get; set; }
    public List<Guid> DeletedTransfers { get; set; }

    public string ToJson() => JsonConvert.SerializeObject(this);
}

/// <summary>The controller's stored parameters, sent and received whole.</summary>
public class ParameterSyncContainer
{
    public List<StoredParameter> StoredParameters { get; set; }

    public string ToJson() => JsonConvert.SerializeObject(this);
}

/// <summary>The operations that rebuild one archive from the cloud's archived records.</summary>
public class ArchivePendingOperationsContainer
{
    public DateTime ArchiveDateTime { get; set; }
    public List<IPendingOperation> PendingOperations { get; set; }
}

/// <summary>A farm object update sent to the cloud's uplink as it happens.</summary>
public class FarmObjectsData
{
}
