/*
 * Pending-operation view whose constructor builds its XAML-declared layout through the generated
 * InitializeComponent.
 */
using Microsoft.Maui.Controls.Xaml;

namespace TormeVan.Maui.Features.PendingOperations.Controls;

public partial class PendingClientOperationView : BasePendingOperationView
{
    public PendingClientOperationView()
    {
        InitializeComponent();
    }
}
