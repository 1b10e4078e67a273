using System.ComponentModel;
using TormeVan.Common.Enums;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Farm.TransferOperations
{
    /// <summary>
    /// Pairs a queued transfer change with change notification, so bound views see updates to
    /// Action or Transfer.
    /// </summary>
    public interface ITransferOperation : IPendingOperation, INotifyPropertyChanged
    {
        /// <summary>
        /// The action to perform with the transfer
        /// </summary>
        SimpleAction Action { get; set; }

        BinTransfer Transfer { get; set; }
    }
}
