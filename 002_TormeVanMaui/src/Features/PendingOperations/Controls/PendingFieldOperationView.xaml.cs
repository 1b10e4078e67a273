using TormeVan.Maui.Utils.Converters;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TormeVan.Maui.Features.PendingOperations.Controls;

/// <summary>
/// View for displaying pending field operations.
/// </summary>
public partial class PendingFieldOperationView : BasePendingOperationView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PendingFieldOperationView"/> class.
    /// </summary>
    public PendingFieldOperationView()
    {
        // Builds the XAML tree; converters are declared in Resources first so their StaticResource
        // lookups resolve.
        InitializeComponent();
    }
}
