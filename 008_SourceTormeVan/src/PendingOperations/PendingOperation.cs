using ProtoBuf;
using TormeVan.Farm.Common;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.TransferOperations;
using TormeVan.Farm.UefOperations;

namespace TormeVan.Farm.PendingOperations
{
    /// <summary>
    /// The stored form of a queued operation. The queue file holds a list of these; the include
    /// tags tell which kind each entry is, so they must not be reused.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(FarmOperation))]
    [ProtoInclude(101, typeof(TransferOperation))]
    [ProtoInclude(102, typeof(UefOperation))]
    public abstract class PendingOperation : FarmObjectBase, IPendingOperation, IFlagForRemoval
    {
        private Guid _id;
        private bool _executed;
        private PendingOperationResult _operationResult;
        private bool _flagForRemoval;

        [ProtoMember(1)]
        public Guid Id { get => _id; set => Set(ref _id, value); }

        [ProtoMember(2)]
        public bool Executed { get => _executed; set => Set(ref _executed, value); }

        [ProtoMember(3)]
        public PendingOperationResult OperationResult { get => _operationResult; set => Set(ref _operationResult, value); }

        [ProtoMember(4)]
        public bool FlagForRemoval { get => _flagForRemoval; set => Set(ref _flagForRemoval, value); }

        public abstract string OperationName { get; }

        public abstract string OperatedObjectType { get; }
    }

    /// <summary>
    /// The queue of operations, in the order they were queued.
    /// </summary>
    [ProtoContract]
    public class PendingOperations
    {
        [ProtoMember(1)]
        public List<PendingOperation> PendingList { get; set; } = new();
    }
}
