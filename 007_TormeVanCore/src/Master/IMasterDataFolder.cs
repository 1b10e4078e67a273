using System.ComponentModel;

namespace TormeVan.Core.Master;

/// <summary>
/// Interface describing how the <see cref="MasterDataFolder"/> record is accessed.
/// </summary>
public interface IMasterDataFolder : INotifyPropertyChanged
{
    /// <summary>
    /// The selected master data directory. Typically, this is the root of the
    /// filesystem on the device in which to search for the master data directories.
    /// </summary>
    string SelectedMasterDataFolder { get; set; }
}
