/*
 * Builds the page for enabling or disabling logs from its XAML and binds it to the given view
 * model.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Controller.Pages;

public partial class SetLoggingPage : BasePage
{
    public SetLoggingPage(SetLoggingPageViewModel vm) : base(vm, "Enable / Disable Logs")
    {
        InitializeComponent();
        this.BindingContext = vm;
    }
}
