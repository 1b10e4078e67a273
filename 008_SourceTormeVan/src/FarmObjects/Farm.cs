using ProtoBuf;
using TormeVan.Farm.Common;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// A farm of one client. Only the parent's id is stored; ParentClient is linked again from the
    /// farm records after loading (FarmInfo.UpdateParentReferences).
    /// </summary>
    [ProtoContract]
    public class Farm : FarmObjectBase
    {
        private Guid _id;
        private string _name;
        private Guid _parentId;
        private Client _parentClient;
        private DateTime _lastModifiedDate;
        private ulong _deprecatedId;
        private ulong _deprecatedParentId;

        [ProtoMember(1)]
        public Guid Id { get => _id; set => Set(ref _id, value); }

        [ProtoMember(2)]
        public string Name { get => _name; set => Set(ref _name, value); }

        /// <summary>The name, as a picker that lists the records shows them.</summary>
        public override string ToString() => Name;

        [ProtoMember(3)]
        public Guid ParentId { get => _parentId; set => Set(ref _parentId, value); }

        [ProtoMember(4)]
        public DateTime LastModifiedDate { get => _lastModifiedDate; set => Set(ref _lastModifiedDate, value); }

        public Client ParentClient { get => _parentClient; private set => Set(ref _parentClient, value); }

        [ProtoMember(5)]
        public ulong DeprecatedId { get => _deprecatedId; set => Set(ref _deprecatedId, value); }

        [ProtoMember(6)]
        public ulong DeprecatedParentId { get => _deprecatedParentId; set => Set(ref _deprecatedParentId, value); }

        public void SetParentClient(Client client)
        {
            ParentClient = client;
            ParentId = client?.Id ?? Guid.Empty;
        }

        public Farm ShallowCopy() => Copy<Farm>();
    }
}
