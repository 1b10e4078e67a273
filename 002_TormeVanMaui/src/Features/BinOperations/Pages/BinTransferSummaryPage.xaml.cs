/*
 * Builds the bin transfer summary page from its XAML and binds it to the injected view model.
 */
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls;

namespace TormeVan.Maui.Features.BinOperations.Pages;


public partial class BinTransferSummaryPage : BasePage
{
    public BinTransferSummaryPage(BinTransferSummaryPageViewModel vm) : base(vm)
    {
        InitializeComponent();
        // XAML bindings resolve against this view model from here on.
        base.BindingContext = vm;
    }
}
