/*
 * Content page whose code-behind only loads its XAML-defined layout.
 */
namespace TormeVan.Maui.Features.About.Pages
{
    public partial class BlankPage : ContentPage
    {
        public BlankPage()
        {
            InitializeComponent();
        }
    }
}
