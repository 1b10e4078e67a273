using TormeVan.Maui.Features.Archive.Pages;
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls.Xaml;

namespace TormeVan.Maui.Features.Archive.Pages
{

    [XamlFilePath("Features/Archive/Pages/WeightsArchivePage.xaml")]
    public partial class WeightsArchivePage : BasePage
    {
        public WeightsArchivePage(WeightsArchivePageViewModel vm) : base(vm, "")
        {
            // Builds the layout from the XAML file first, so the bindings exist before a data
            // source is set.
            InitializeComponent();
            // Every binding on this page resolves against the injected view model.
            BindingContext = vm;
        }
    }
}
