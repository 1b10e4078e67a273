using TormeVan.Cloud.Models;

namespace TormeVan.Cloud.Responses;

public class LoginResponse
{
    public string ApiToken { get; set; }
    public string Token { get; set; }
    public CloudUser User { get; set; }
}

public class CloudUser
{
    public string UserProfileId { get; set; }
    public string Email { get; set; }
}

/// <summary>The body of a 422 (a registration the cloud refuses).</summary>
public class ErrorResponse
{
    public string ErrorMessage { get; set; }
}

/// <summary>The checksums of the records the cloud holds, per type, and the ids it deleted.</summary>
public class ChecksumResponse
{
    public List<ChecksumDetail> Clients { get; set; } = new();
    public List<ChecksumDetail> Farms { get; set; } = new();
    public List<ChecksumDetail> Fields { get; set; } = new();
    public List<ChecksumDetail> Trucks { get; set; } = new();
    public List<ChecksumDetail> Bins { get; set; } = new();
    public List<ChecksumDetail> Crops { get; set; } = new();
    public List<ChecksumDetail> Offsets { get; set; } = new();
    public List<ChecksumDetail> Unloads { get; set; } = new();
    public List<ChecksumDetail> Transfers { get; set; } = new();
    public List<Guid> DeletedItems { get; set; } = new();
}

public class ChecksumDetail
{
    public Guid Id { get; set; }
    public string Checksum { get; set; }
    /// <summary>One of the FarmConstants type names.</summary>
    public string Type { get; set; }
    public DateTime LastModified { get; set; }
}

/// <summary>How the cloud's last processing of a sync ended ("Success", "Failed", "Partial Sync").</summary>
public class SyncStatusResponse
{
    public string Status { get; set; }
    public DateTime StatusDate { get; set; }
}

/// <summary>The farm records the cloud holds for the account, and the ones it deleted.</summary>
public class FarmDataSyncContainer
{
    public List<Client> Clients { get; set; }
    public List<Models.Farm> Farms { get; set; }
    public List<Field> Fields { get; set; }
    public List<Truck> Trucks { get; set; }
    public List<Bin> Bins { get; set; }
    public List<Crop> Crops { get; set; }
    public List<MoistureOffset> CropMoistureOffsets { get; set; }
    public List<Unload> Unloads { get; set; }
    public List<Transfer> Transfers { get; set; }
    public List<DeletedFarmObject> DeletedFarmObjects { get; set; }
}
