using TormeVan.Maui.Utils;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Core.DataModels;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace TormeVan.Maui.Features.GeneralSettings.Pages
{
    public partial class GeneralSettingsPage : BasePage
    {
        /// <summary>
        /// The view model comes from the app's dependency resolver and is passed to the base page
        /// before InitializeComponent, so XAML bindings see it.
        /// </summary>
        public GeneralSettingsPage()
            : base(AppDependencyResolver.Resolve<GeneralSettingsPageViewModel>())
        {
            InitializeComponent();
        }
    }
}
