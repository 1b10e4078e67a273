/*
 * Code-behind for a MAUI XAML view deriving from BasePendingOperationView; it only loads its
 * markup.
 */
using TormeVan.Common;
using TormeVan.Core;
using TormeVan.Farm;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.TransferOperations;

namespace TormeVan.Maui.Features.PendingOperations.Controls;

public partial class PendingTransferOperationView : BasePendingOperationView
{
    public PendingTransferOperationView()
    {
        // Builds the elements declared in the matching XAML, so named elements exist only after
        // this call.
        InitializeComponent();
    }
}
