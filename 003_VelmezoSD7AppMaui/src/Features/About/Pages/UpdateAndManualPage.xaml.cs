/*
 * Code-behind page that builds its XAML, then binds the injected view model.
 */
namespace Velmezo.SD7.App.Maui.Features.About.Pages;

public partial class UpdateAndManualPage : BasePage
{
    public UpdateAndManualPage(UpdateAndManualPageViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
