/*
 * Code-behind for a XAML-compiled view that extends BasePendingOperationView.
 */
namespace TormeVan.Maui.Features.PendingOperations.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PendingTruckOperationView : BasePendingOperationView
{
    public PendingTruckOperationView()
    {
        // Loads the XAML markup; named elements are null until this runs.
        InitializeComponent();
    }
}
