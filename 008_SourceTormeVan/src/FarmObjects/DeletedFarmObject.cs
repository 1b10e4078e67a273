using ProtoBuf;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// Remembers a removed farm record so the removal can be synced.
    /// </summary>
    [ProtoContract]
    public class DeletedFarmObject
    {
        [ProtoMember(1)]
        public Guid Id { get; set; }

        [ProtoMember(2)]
        public FarmObjectType Type { get; set; }
    }
}
