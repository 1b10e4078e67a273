/*
 * Builds the page from its XAML and binds it to the view model passed to its constructor.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Imports.Pages;

public partial class CsvFileImportPage : BasePage
{
    public CsvFileImportPage(CsvFileImportPageViewModel vm) : base(vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
