/*
 * Holds one queued change to a single farm record. Each public constructor first runs the private
 * one to stamp the action, the record kind and an id, then keeps the whole record in its matching
 * property; the other record properties stay null. The protobuf-net attributes store it as one
 * subtype of PendingOperation. OperationName and OperatedObjectType turn the two enums into text.
 */
using ProtoBuf;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Farm.FarmOperations
{
    /// <summary>
    /// What to do with a farm record. The callers name the same action in several ways; those
    /// names are aliases with the same value.
    /// </summary>
    [ProtoContract]
    public enum FarmOperationType
    {
        /// <summary>
        /// The numbers 0 to 10 are the distinct actions and are what ProtoMember(1) stores, so
        /// renumbering one changes what a stored entry means.
        /// </summary>
        Add = 0,
        Edit = 1,
        Remove = 2,
        Select = 3,
        Clear = 4,
        UpdateId = 5,
        AssignNewId = 6,
        Read = 7,
        Write = 8,
        DeactivateUnload = 9,
        DeactivateTransfer = 10,

        /// <summary>
        /// Each alias below shares its target's number, so Post and Add compare equal and are
        /// stored alike; Enum.ToString on such a value returns one of the names sharing it, not
        /// necessarily the one the caller wrote.
        /// </summary>
        AddNew = Add,
        AddBin = Add,
        AddNewObjectToFarm = Add,
        New = Add,
        Post = Add,
        TransferAdd = Add,

        Modified = Edit,
        Modify = Edit,
        Update = Edit,
        UpdateBin = Edit,
        Replace = Edit,
        Put = Edit,

        Delete = Remove,
        Deleted = Remove,
        DeleteBin = Remove,
    }

    public interface IFarmOperation : IPendingOperation
    {
        FarmOperationType OperationType { get; }
        FarmObjectType FarmObjectType { get; }
        Client Client { get; }
        FarmObjects.Farm Farm { get; }
        Field Field { get; }
        Crop Crop { get; }
        Truck Truck { get; }
        Bin Bin { get; }
        MoistureOffset Offset { get; }
    }

    /// <summary>
    /// A queued change to one farm record. The record is kept whole, so the change can be applied
    /// later. Id is the record's id when queued (for an offset, its crop's id).
    /// </summary>
    [ProtoContract]
    public class FarmOperation : PendingOperation, IFarmOperation
    {
        /// <summary>
        /// Sets nothing: OperationType stays at 0, which is Add, and no record is held.
        /// </summary>
        public FarmOperation()
        {
        }

        public FarmOperation(FarmOperationType operationType, Client client) : this(operationType, FarmObjectType.Client, client.Id) => Client = client;

        public FarmOperation(FarmOperationType operationType, FarmObjects.Farm farm) : this(operationType, FarmObjectType.Farm, farm.Id) => Farm = farm;

        public FarmOperation(FarmOperationType operationType, Field field) : this(operationType, FarmObjectType.Field, field.Id) => Field = field;

        public FarmOperation(FarmOperationType operationType, Crop crop) : this(operationType, FarmObjectType.Crop, crop.Id) => Crop = crop;

        public FarmOperation(FarmOperationType operationType, Truck truck) : this(operationType, FarmObjectType.Truck, truck.Id) => Truck = truck;

        public FarmOperation(FarmOperationType operationType, Bin bin) : this(operationType, FarmObjectType.Bin, bin.Id) => Bin = bin;

        /// <summary>
        /// An offset's Id is its crop's id, so an offset and the crop it belongs to queue with the
        /// same Id.
        /// </summary>
        public FarmOperation(FarmOperationType operationType, MoistureOffset offset) : this(operationType, FarmObjectType.Offset, offset.CropId) => Offset = offset;

        private FarmOperation(FarmOperationType operationType, FarmObjectType farmObjectType, Guid id)
        {
            OperationType = operationType;
            FarmObjectType = farmObjectType;
            Id = id;
        }

        /// <summary>
        /// These tags are numbered within this type's own message, apart from the base tags 1 to 4,
        /// because ProtoInclude stores a subtype as a nested message.
        /// </summary>
        [ProtoMember(1)]
        public FarmOperationType OperationType { get; set; }

        [ProtoMember(2)]
        public FarmObjectType FarmObjectType { get; set; }

        [ProtoMember(3)]
        public Client Client { get; set; }

        [ProtoMember(4)]
        public FarmObjects.Farm Farm { get; set; }

        [ProtoMember(5)]
        public Field Field { get; set; }

        [ProtoMember(6)]
        public Crop Crop { get; set; }

        [ProtoMember(7)]
        public Truck Truck { get; set; }

        [ProtoMember(8)]
        public Bin Bin { get; set; }

        [ProtoMember(9)]
        public MoistureOffset Offset { get; set; }

        public override string OperationName => OperationType.ToString();

        public override string OperatedObjectType => FarmObjectType.ToString();
    }
}
