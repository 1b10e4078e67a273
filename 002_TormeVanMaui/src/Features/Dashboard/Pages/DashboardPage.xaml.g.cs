#pragma warning disable
namespace TormeVan.Maui.Features.Dashboard.Pages;

[global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Features/Dashboard/Pages/DashboardPage.xaml")]
public partial class DashboardPage : global::TormeVan.Maui.Utils.Mvvm.BasePage
{
	public DashboardPage(DashboardPageViewModel vm) : base(vm, "")
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
