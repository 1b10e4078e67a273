/*
 * Declares the farm records exchanged with the cloud: clients, farms, fields, trucks with their
 * compartments, bins, crops, moisture offsets, unloads, transfers, stored parameters and carts.
 * Each is a CloudObjectBase, so it carries an id, a last-modified date and a checksum. Each of
 * these records has two constructors. The parameterless one leaves computeChecksum false, so
 * Checksum returns whatever value was assigned. The one taking true makes Checksum a hash of the
 * object's own serialized values. Records mostly refer to each other by Guid ids, and
 * FarmConstants holds the type names the cloud tags its checksums with.
 */
namespace TormeVan.Cloud.Models;

// The farm records in the shape the cloud syncs them (the local ones are TormeVan.Farm.FarmObjects).

public class Client : CloudObjectBase
{
    public Client() { }
    /// <summary>
    /// With computeChecksum true, Checksum is recomputed on every read from the current property
    /// values, so it changes as soon as any property does.
    /// </summary>
    public Client(bool computeChecksum) : base(computeChecksum) { }
    public string Name { get; set; }
}

public class Farm : CloudObjectBase
{
    public Farm() { }
    public Farm(bool computeChecksum) : base(computeChecksum) { }
    public string Name { get; set; }
    public Guid ClientId { get; set; }
}

public class Field : CloudObjectBase
{
    public Field() { }
    public Field(bool computeChecksum) : base(computeChecksum) { }
    public string Name { get; set; }
    /// <summary>
    /// Links point upward by id: a field to its farm, a farm to its client.
    /// </summary>
    public Guid FarmId { get; set; }
    /// <summary>Acres.</summary>
    public double Area { get; set; }
}

public class Truck : CloudObjectBase
{
    public Truck() { }
    public Truck(bool computeChecksum) : base(computeChecksum) { }
    public string Name { get; set; }
    /// <summary>Set on a compartment: its truck.</summary>
    public Guid? ParentId { get; set; }
    public Guid ActiveTruckloadId { get; set; }
    public double WeightCapacity { get; set; }
    public double WeightAlarm1 { get; set; }
    public double WeightAlarm2 { get; set; }
    public double WeightAlarm3 { get; set; }
    public double WeightAlarm4 { get; set; }
    /// <summary>
    /// Compartments are Trucks themselves, each with ParentId set to this truck's Id. A computed
    /// truck checksum serializes this list too, so it covers the compartments' values (without
    /// their checksums).
    /// </summary>
    public List<Truck> Compartments { get; set; }
}

public class Bin : CloudObjectBase
{
    public Bin() { }
    public Bin(bool computeChecksum) : base(computeChecksum) { }
    public string Name { get; set; }
    /// <summary>Bushels.</summary>
    public double VolumeCapacity { get; set; }
}

public class Crop : CloudObjectBase
{
    public Crop() { }
    public Crop(bool computeChecksum) : base(computeChecksum) { }
    public string Name { get; set; }
    public double Density { get; set; }
    public double Moisture { get; set; }
    public double Temperature { get; set; }
}

/// <summary>A crop's moisture offset; Id is the crop's.</summary>
public class MoistureOffset : CloudObjectBase
{
    public MoistureOffset() { }
    public MoistureOffset(bool computeChecksum) : base(computeChecksum) { }
    public double Offset { get; set; }
}

/// <summary>A load put into a truck or bin; Archived is the close date of the archive that holds it, null while open.</summary>
public class Unload : CloudObjectBase
{
    public Unload() { }
    public Unload(bool computeChecksum) : base(computeChecksum) { }
    /// <summary>
    /// Besides ids, an unload carries its own copies of the crop's name, density, temperature,
    /// moisture and offset, and of the field, truck and bin names. These copies take part in its
    /// checksum like any other property.
    /// </summary>
    public Guid CropId { get; set; }
    public string CropName { get; set; }
    public double CropDensity { get; set; }
    public double CropTemperature { get; set; }
    public double CropMoisture { get; set; }
    public double CropMoistureOffset { get; set; }
    public Guid FieldId { get; set; }
    public string FieldName { get; set; }
    public Guid TruckloadId { get; set; }
    public Guid TruckId { get; set; }
    public string TruckName { get; set; }
    public Guid BinId { get; set; }
    public string BinName { get; set; }
    public double Weight { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double CalibrationFactor { get; set; }
    public bool Deleted { get; set; }
    public DateTime? Archived { get; set; }
    public Guid? ParentTruckId { get; set; }
    public Guid? ParentTruckloadId { get; set; }
}

/// <summary>A bin transfer; Archived as for unloads.</summary>
public class Transfer : CloudObjectBase
{
    public Transfer() { }
    public Transfer(bool computeChecksum) : base(computeChecksum) { }
    public Guid CropId { get; set; }
    public string CropName { get; set; }
    public Guid FromId { get; set; }
    public Guid ToId { get; set; }
    public double Density { get; set; }
    public double TransferWeight { get; set; }
    public DateTime TransferDate { get; set; }
    public bool Deleted { get; set; }
    public DateTime? Archived { get; set; }
}

/// <summary>
/// Not a CloudObjectBase, so it has no checksum or modified date; Type tells which kind of record
/// Id belongs to.
/// </summary>
public class DeletedFarmObject
{
    public Guid Id { get; set; }
    /// <summary>"client", "farm", "field", "truck", "bin" or "crop".</summary>
    public string Type { get; set; }
}

public class StoredParameter : CloudObjectBase
{
    public StoredParameter() { }
    public StoredParameter(bool computeChecksum) : base(computeChecksum) { }
    public string ParameterId { get; set; }
    public string Value { get; set; }
}

/// <summary>A cart registered with an account.</summary>
public class Cart : CloudObjectBase
{
    public Cart() { }
    public Cart(bool computeChecksum) : base(computeChecksum) { }
    public string Nickname { get; set; }
    public string SerialNo { get; set; }
    public string ControllerSerialNo { get; set; }
    public string Ssid { get; set; }
}

/// <summary>The type names the cloud gives its checksums.</summary>
public static class FarmConstants
{
    /// <summary>
    /// Nine names: the six DeletedFarmObject types plus offset, load and transfer.
    /// </summary>
    public const string ClientString = "client";
    public const string FarmString = "farm";
    public const string FieldString = "field";
    public const string TruckString = "truck";
    public const string BinString = "bin";
    public const string CropString = "crop";
    public const string OffsetString = "offset";
    public const string LoadString = "load";
    public const string TransferString = "transfer";
}
