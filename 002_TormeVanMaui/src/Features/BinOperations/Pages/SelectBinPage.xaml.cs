/*
 * Page whose XAML-built elements bind to the view model passed into its constructor.
 */
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.BinOperations.Pages;

public partial class SelectBinPage : BasePage
{
    public SelectBinPage(SelectBinPageViewModel vm) : base(vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
