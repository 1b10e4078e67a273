/*
 * Keeps an observable list of archive headers. The list is reloaded from the get-archive service
 * when the page appears and again after each archive run. A tapped header has its data loaded, is
 * wrapped with that data in one archive object, and is passed to the menu page through navigation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Core.Archives.Services;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Features.Archive.Models;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Archive.Pages;

/// <summary>
/// Lists the selected cart's archives; the archive button archives the active data, and a row
/// opens that archive's menu.
/// </summary>
public partial class ArchivePageViewModel : BasePageViewModel
{
    [ObservableProperty]
    private IEnumerable<ArchiveHeader> _archives = Array.Empty<ArchiveHeader>();

    [ObservableProperty]
    private bool _isBusy;

    private readonly IGetArchiveService _getArchiveService;
    private readonly IArchiveService _archiveService;

    public ArchivePageViewModel(IGetArchiveService getArchiveService, IArchiveService archiveService, BasePageService basePageService) : base(basePageService)
    {
        _getArchiveService = getArchiveService;
        _archiveService = archiveService;
    }

    public override Task OnAppearingAsync()
    {
        // ToList takes a snapshot, so the list shown stays fixed until the next reload.
        Archives = _getArchiveService.GetArchiveHeaders().ToList();
        return base.OnAppearingAsync();
    }

    [RelayCommand]
    private async Task Archive()
    {
        // IsBusy covers both the archive and the reload. The finally clears it even when either
        // one throws, so a busy indicator bound to it cannot stay on.
        IsBusy = true;
        try
        {
            await _archiveService.ArchiveActiveData();
            Archives = _getArchiveService.GetArchiveHeaders().ToList();
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private async Task RowTapped(ArchiveHeader header)
    {
        // The data is awaited before navigating, so the menu page receives the archive with its
        // data already filled.
        var archive = new TormeVan.Core.Archives.DataModels.Archive { Header = header, Data = await _getArchiveService.LoadArchiveDataForHeader(header) };
        await NavigateAsync("ArchiveMenuPage", new ArchivePageViewModelAttributes(archive));
    }
}
