/*
 * Holds one queued change to an unload record: the action, the entry before and after, and a raw
 * flag mask naming other records it also applies to. It is stored as PendingOperation subtype 102
 * and shown as the action name and "Unload".
 */
using ProtoBuf;
using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Farm.UefOperations
{
    /// <summary>
    /// Which farm records an unload change is also applied to.
    /// </summary>
    [Flags]
    public enum FarmObjectFlag : ushort
    {
        None = 0,
    }

    /// <summary>
    /// A queued change to one unload record.
    /// </summary>
    [ProtoContract]
    public class UefOperation : PendingOperation, IUefOperation
    {
        /// <summary>
        /// Only None is defined, so NoFlags, zero, is the only named mask; the mask is kept as a
        /// plain ushort, not as the enum.
        /// </summary>
        public const ushort NoFlags = (ushort)FarmObjectFlag.None;

        private ushort _applyToFarmObjectFlags;
        private SimpleAction _action;
        private Load? _originalEntry;
        private Load? _newEntry;

        [ProtoMember(1)]
        public ushort ApplyToFarmObjectFlags { get => _applyToFarmObjectFlags; set => Set(ref _applyToFarmObjectFlags, value); }

        [ProtoMember(2)]
        public SimpleAction Action { get => _action; set => Set(ref _action, value); }

        [ProtoMember(3)]
        public Load? OriginalEntry { get => _originalEntry; set => Set(ref _originalEntry, value); }

        [ProtoMember(4)]
        public Load? NewEntry { get => _newEntry; set => Set(ref _newEntry, value); }

        public override string OperationName => Action.ToString();

        /// <summary>
        /// A fixed name, the same for every action.
        /// </summary>
        public override string OperatedObjectType => "Unload";
    }
}
