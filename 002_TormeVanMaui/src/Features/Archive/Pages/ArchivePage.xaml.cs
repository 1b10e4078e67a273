/*
 * Builds the archive page's XAML layout, then binds it to the injected view model.
 */
using TormeVan.Maui.Utils.Mvvm;

using TormeVan.Common;

namespace TormeVan.Maui.Features.Archive.Pages;

public partial class ArchivePage : BasePage
{
    public ArchivePage(ArchivePageViewModel vm) : base(vm, "")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
