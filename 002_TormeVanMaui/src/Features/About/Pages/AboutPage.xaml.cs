/*
 * Hosts the about screen, binding it to the injected view model.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.About.Pages
{
    public partial class AboutPage : BasePage
    {
        public AboutPage(AboutPageViewModel vm) : base(vm, "")
        {
            InitializeComponent();

            BindingContext = vm;

        }
    }
}
