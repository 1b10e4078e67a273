using System.Collections.ObjectModel;
using System.Globalization;
using ProtoBuf;
using TormeVan.Common.Enums;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// What identifies a closed season's archive: the cart and the time it was closed.
    /// </summary>
    [ProtoContract]
    public class ArchiveHeader
    {
        [ProtoMember(1)]
        public long CartGuid { get; set; }

        [ProtoMember(2)]
        public DateTime CloseDateTimeUtc { get; set; }

        [ProtoMember(3)]
        public string Name { get; set; }

        [ProtoMember(4)]
        public ArchiveStatus Status { get; set; }

        /// <summary>
        /// What the archive list shows: the given name, or the local close time where none was given.
        /// </summary>
        public string DisplayValue => string.IsNullOrEmpty(Name) ? CloseDateTimeUtc.ToLocalTime().ToString(CultureInfo.InvariantCulture) : Name;
    }

    /// <summary>
    /// A closed season's records: the farm records as they were and its unloads and transfers.
    /// </summary>
    [ProtoContract]
    public class ArchiveData
    {
        [ProtoMember(1)]
        public FarmInfo FarmInfo { get; set; }

        [ProtoMember(2)]
        public ObservableCollection<Load> Unloads { get; set; } = new();

        [ProtoMember(3)]
        public ObservableCollection<BinTransfer> BinTransfers { get; set; } = new();
    }
}
