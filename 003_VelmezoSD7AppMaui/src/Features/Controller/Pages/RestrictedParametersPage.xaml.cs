/*
 * Page whose only setup is its XAML and the view model it receives as binding context.
 */
namespace Velmezo.SD7.App.Maui.Features.Controller.Pages;

public partial class RestrictedParametersPage : BasePage
{
    public RestrictedParametersPage(RestrictedParametersPageViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
