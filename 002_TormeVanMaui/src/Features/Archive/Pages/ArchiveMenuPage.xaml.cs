namespace TormeVan.Maui.Features.Archive.Pages;

using TormeVan.Maui.Utils.Mvvm;

public partial class ArchiveMenuPage : BasePage
{
	public ArchiveMenuPage(ArchiveMenuPageViewModel vm) : base(vm, "")
	{
		InitializeComponent();
		BindingContext = vm;
	}
}
