/*
 * Code-behind for a view built on BasePendingOperationView whose constructor only loads its
 * XAML-compiled layout.
 */
namespace TormeVan.Maui.Features.PendingOperations.Controls;

using Microsoft.Maui.Controls.Xaml;
using TormeVan.Farm.FarmOperations;
using TormeVan.Maui.Utils.Converters;
using Microsoft.Maui.Graphics;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PendingBinOperationView : BasePendingOperationView
{
    public PendingBinOperationView()
    {
        // Builds the controls declared in the XAML markup.
        this.InitializeComponent();
    }
}
