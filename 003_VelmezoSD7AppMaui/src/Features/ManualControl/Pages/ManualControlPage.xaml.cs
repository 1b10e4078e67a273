/*
 * Loads the page's XAML markup, then binds it to the supplied view model.
 */
namespace Velmezo.SD7.App.Maui.Features.ManualControl.Pages;

public partial class ManualControlPage : BasePage
{
	public ManualControlPage(ManualControlPageViewModel vm)
	{
        InitializeComponent();
        BindingContext = vm;
    }
}
