/*
 * Holds one queued bin transfer change, with the action and the whole transfer, stored as
 * PendingOperation subtype 101; each setter goes through the base Set.
 */
using ProtoBuf;
using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Farm.TransferOperations
{
    /// <summary>
    /// A queued change to one bin transfer.
    /// </summary>
    [ProtoContract]
    public class TransferOperation : PendingOperation, ITransferOperation
    {
        private SimpleAction _action;
        private BinTransfer _transfer;

        [ProtoMember(1)]
        public SimpleAction Action { get => _action; set => Set(ref _action, value); }

        [ProtoMember(2)]
        public BinTransfer Transfer { get => _transfer; set => Set(ref _transfer, value); }

        public override string OperationName => Action.ToString();

        /// <summary>
        /// nameof gives the fixed text "Transfer", whatever the transfer holds.
        /// </summary>
        public override string OperatedObjectType => nameof(Transfer);
    }
}
