using ProtoBuf;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// The kind of farm record an operation or a deleted entry refers to. The callers name some
    /// kinds in more than one way; those names are aliases with the same value.
    /// </summary>
    [ProtoContract]
    public enum FarmObjectType
    {
        Crop = 0,
        Field = 1,
        Truck = 2,
        Bin = 3,
        Farm = 4,
        Client = 5,
        Offset = 6,

        CROP = Crop,
        truck = Truck,
        FARM = Farm,
        FarmInfo = Farm,
    }
}
