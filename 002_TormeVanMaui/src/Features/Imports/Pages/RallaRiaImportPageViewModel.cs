using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using TormeVan.Core.OAuthProviders;
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.ApplicationModel;
using v3 = TormeVan.Core.Integrations.RallaRia.v3;

namespace TormeVan.Maui.Features.Imports.Pages;

/// <summary>
/// Lists the cloud account's organizations. Without access the provider raises AccessRequired and the
/// sign-in page opens in the browser; its callback (MainActivity) hands the code to SetVerifierCode.
/// </summary>
public partial class RallaRiaImportPageViewModel : BasePageViewModel
{
    private readonly IImportProvider _importProvider;

    [ObservableProperty] private List<v3.Organization> _organizations = [];

    public RallaRiaImportPageViewModel(BasePageService basePageService, IImportProvider importProvider) : base(basePageService)
    {
        _importProvider = importProvider;
        _importProvider.AccessRequired += async (_, _) =>
        {
            if (await _importProvider.GetUserAuthoriseUrl() is { } url)
                await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        };
    }

    public override async Task OnLoadedAsync()
    {
        await base.OnLoadedAsync();
        await ReloadOrganizations();
    }

    public async Task SetVerifierCode(string code) => Organizations = await _importProvider.SetVerifierCode(code);

    public async Task ReloadOrganizations() => Organizations = await _importProvider.LoadOrganizations();
}
