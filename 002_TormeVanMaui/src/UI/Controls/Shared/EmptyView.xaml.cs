/*
 * An empty-state view whose content comes entirely from its XAML.
 */
namespace TormeVan.Maui.UI.Controls.Shared;
public partial class EmptyView : ContentView
{
    public EmptyView()
    {
        InitializeComponent();
    }
}
