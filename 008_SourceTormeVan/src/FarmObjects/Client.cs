/*
 * Holds one grower record for protobuf storage. Each property writes its backing field through the
 * base class's Set, and the ProtoMember numbers 1 to 4 fix where each value sits in the stored
 * data, so they must not be changed or reused.
 */
using ProtoBuf;
using TormeVan.Farm.Common;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// The grower that owns farms.
    /// </summary>
    [ProtoContract]
    public class Client : FarmObjectBase
    {
        private Guid _id;
        private string _name;
        private DateTime _lastModifiedDate;
        private ulong _deprecatedId;

        [ProtoMember(1)]
        public Guid Id { get => _id; set => Set(ref _id, value); }

        [ProtoMember(2)]
        public string Name { get => _name; set => Set(ref _name, value); }

        /// <summary>The name, as a picker that lists the records shows them.</summary>
        public override string ToString() => Name;

        [ProtoMember(3)]
        public DateTime LastModifiedDate { get => _lastModifiedDate; set => Set(ref _lastModifiedDate, value); }

        [ProtoMember(4)]
        public ulong DeprecatedId { get => _deprecatedId; set => Set(ref _deprecatedId, value); }

        /// <summary>
        /// Built through the base class's Copy and typed as Client.
        /// </summary>
        public Client ShallowCopy() => Copy<Client>();
    }
}
