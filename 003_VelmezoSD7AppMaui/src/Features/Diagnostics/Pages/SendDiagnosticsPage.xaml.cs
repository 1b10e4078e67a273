using Velmezo.SD7.App.Maui.UI.Converters;

namespace Velmezo.SD7.App.Maui.Features.Diagnostics.Pages
{
    /// <summary>
    /// Send diagnostics page
    /// </summary>
    public partial class SendDiagnosticsPage : BasePage
    {
        /// <summary>
        /// C'tor.
        /// </summary>
        /// <param name="vm"></param>
        public SendDiagnosticsPage(SendDiagnosticsPageViewModel vm)
        {
            // Sets the page from XAML before binding, so compiled bindings typed to
            // SendDiagnosticsPageViewModel resolve against vm.
            InitializeComponent();
            BindingContext = vm;
        }
    }
}
