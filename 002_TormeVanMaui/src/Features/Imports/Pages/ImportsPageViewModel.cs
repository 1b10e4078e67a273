/*
 * View model for the imports landing page; its two generated commands navigate by route string,
 * one to the CSV file import page and one to RallaRiaImportPage.
 */
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Imports.Pages;

public partial class ImportsPageViewModel : BasePageViewModel
{
    public ImportsPageViewModel(BasePageService basePageService) : base(basePageService)
    {
    }

    [RelayCommand]
    private async Task NavigateToCsvFileImportPage()
    {
        await NavigateAsync("CsvFileImportPage");
    }

    [RelayCommand]
    private async Task NavigateToRallaRiaImportPage()
    {
        await NavigateAsync("RallaRiaImportPage");
    }
}
