/*
 * Builds the terms-and-conditions page from XAML and binds its data to the supplied view model.
 */
using Velmezo.SD7.App.Maui.UI.Controls;

namespace Velmezo.SD7.App.Maui.Features.About.Pages;

public partial class TermsAndConditionsPage : BasePage
{
	public TermsAndConditionsPage(TermsAndConditionsPageViewModel vm)
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
