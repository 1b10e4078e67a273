/*
 * Partial view class whose constructor loads its markup-defined layout at creation.
 */
namespace TormeVan.Maui.Features.PendingOperations.Controls;

public partial class PendingFarmOperationView : BasePendingOperationView
{
    public PendingFarmOperationView()
    {
        // Builds the markup-declared elements; named ones are unusable before this call.
        InitializeComponent();
    }
}
