/*
 * A BasePendingOperationView subclass whose constructor only builds the layout declared in its
 * XAML.
 */
namespace TormeVan.Maui.Features.PendingOperations.Controls;

public partial class PendingOffsetOperationView : BasePendingOperationView
{
    public PendingOffsetOperationView()
    {
        InitializeComponent();
    }
}
