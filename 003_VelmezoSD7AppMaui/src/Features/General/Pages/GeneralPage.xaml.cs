/*
 * Builds the page's XAML and binds it to the supplied view model.
 */
namespace Velmezo.SD7.App.Maui.Features.General.Pages;

public partial class GeneralPage : BasePage
{
    public GeneralPage(GeneralPageViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
