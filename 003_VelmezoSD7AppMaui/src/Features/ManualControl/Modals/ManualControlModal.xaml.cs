/*
 * Builds the page's XAML-defined layout, then binds it to the supplied view model.
 */
namespace Velmezo.SD7.App.Maui.Features.ManualControl.Modals;

public partial class ManualControlModal : ContentPage
{
	public ManualControlModal(ManualControlModalViewModel viewModel)
	{
		InitializeComponent();
		BindingContext = viewModel;
	}
}
