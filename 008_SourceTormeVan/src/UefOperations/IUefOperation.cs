using System.ComponentModel;
using TormeVan.Common.Enums;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Farm.UefOperations
{
    /// <summary>
    /// A queued change to unload records. OriginalEntry and NewEntry are nullable, so handlers must
    /// check each for null before using it.
    /// </summary>
    public interface IUefOperation : IPendingOperation, INotifyPropertyChanged
    {
        /// <summary>
        /// The combination of flags that get used.
        /// </summary>
        ushort ApplyToFarmObjectFlags { get; set; }

        /// <summary>
        /// The action to perform with the entries
        /// </summary>
        SimpleAction Action { get; set; }

        /// <summary>
        /// The original entry before any changes are applied
        /// </summary>
        Load? OriginalEntry { get; set; }

        /// <summary>
        /// The desired or new entry that gets applied to the original entry
        /// </summary>
        Load? NewEntry { get; set; }
    }
}
