/*
 * Runs an OAuth authorization code import from the service's API. GetUserAuthoriseUrl builds the
 * address the user opens. SetVerifierCode trades the code that comes back for an access token,
 * then reads the organizations. GetFieldsWithFarmAndClient walks an organization's farms link, and
 * for each farm its clients and fields links. The access token is held in _accessToken, so GetAll
 * can only read data after SetVerifierCode has set it; until then it raises AccessRequired and
 * returns an empty list.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Serialization;
using Common.Logging;
using Common.Tools;
using Microsoft.Maui.Storage;
using TormeVan.Core.Integrations.RallaRia;
using v3 = TormeVan.Core.Integrations.RallaRia.v3;

namespace TormeVan.Core.OAuthProviders;

/// <summary>
/// Imports organizations and their clients, farms and fields from the agricultural cloud
/// service's API (v3) with an OAuth authorization code. The service's addresses and this app's
/// client id are the preferences RallaRiaAuthorizeUrl, RallaRiaTokenUrl, RallaRiaApiUrl,
/// RallaRiaClientId and RallaRiaRedirectUri (the code names none).
/// </summary>
public class RallaRiaImportProvider : IImportProvider
{
    private readonly ILog _logger;
    private readonly IPreferences _preferences;
    private string _accessToken;

    public RallaRiaImportProvider(ILogProvider logProvider, IPreferences preferences)
    {
        _logger = logProvider.GetLogger<RallaRiaImportProvider>();
        _preferences = preferences;
    }

    public event EventHandler<AccessRequiredEventArgs> AccessRequired;

    /// <summary>
    /// Each setting is a preference named with the "RallaRia" prefix, so Setting("ApiUrl") reads
    /// RallaRiaApiUrl; a missing one is null.
    /// </summary>
    private string Setting(string name) => _preferences.Get<string>("RallaRia" + name, null);

    /// <summary>
    /// Null when no authorize address is set.
    /// </summary>
    public Task<string> GetUserAuthoriseUrl()
    {
        if (Setting("AuthorizeUrl") is not { } authorizeUrl)
            return Task.FromResult<string>(null);
        // The state is a new Guid in "N" format (32 hex digits, no hyphens). The client id and
        // redirect uri are escaped, and a missing one becomes an empty string.
        return Task.FromResult($"{authorizeUrl}?response_type=code&client_id={Uri.EscapeDataString(Setting("ClientId") ?? "")}" +
                               $"&redirect_uri={Uri.EscapeDataString(Setting("RedirectUri") ?? "")}&state={Guid.NewGuid():N}");
    }

    public async Task<List<v3.Organization>> SetVerifierCode(string code)
    {
        try
        {
            using var client = new HttpClient();
            using var response = await client.PostAsync(Setting("TokenUrl"), new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "authorization_code",
                ["code"] = code,
                ["client_id"] = Setting("ClientId") ?? "",
                ["redirect_uri"] = Setting("RedirectUri") ?? "",
            }));
            response.EnsureSuccessStatusCode();
            // A token response without access_token leaves _accessToken null, so later reads raise
            // AccessRequired instead of calling the API.
            _accessToken = (await response.Content.ReadFromJsonAsync<Token>())?.AccessToken;
        }
        catch (Exception e)
        {
            _logger.Error("Could not retrieve the access token", e);
            // A non-success status (from EnsureSuccessStatusCode), a network error or a JSON error
            // is logged and rethrown with only its message kept.
            throw new CouldNotRetrieveAccessTokenException(e.Message);
        }

        return await LoadOrganizations();
    }

    public async Task<List<v3.Organization>> LoadOrganizations() =>
        await GetAll<v3.Organization>(Setting("ApiUrl")?.TrimEnd('/') + "/organizations");

    public async Task<List<v3.Field>> GetFieldsWithFarmAndClient(v3.Organization organization, string status)
    {
        var fields = new List<v3.Field>();
        foreach (var farm in await GetAll<v3.Farm>(organization.LinkTo(LinkRel.Farms)))
        {
            // Only a farm's first client is kept; a farm whose clients link lists none gets a null
            // Client.
            farm.Client = (await GetAll<v3.Client>(farm.LinkTo(LinkRel.Clients))).FirstOrDefault();
            foreach (var field in await GetAll<v3.Field>(farm.LinkTo(LinkRel.Fields) + "?recordFilter=" + Uri.EscapeDataString(status)))
            {
                field.Farm = farm;
                fields.Add(field);
            }
        }

        return fields;
    }

    /// <summary>
    /// Reads a paged list, following its next page links. Without access the AccessRequired
    /// event is raised and the list is empty.
    /// </summary>
    private async Task<List<T>> GetAll<T>(string uri)
    {
        var all = new List<T>();
        if (_accessToken == null)
        {
            AccessRequired?.Invoke(this, new AccessRequiredEventArgs());
            return all;
        }

        try
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _accessToken);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The loop stops when a page has no NextPage link or its body is null.
            while (!string.IsNullOrEmpty(uri))
            {
                var page = await client.GetFromJsonAsync<v3.Page<T>>(uri);
                all.AddRange(page?.Values ?? new List<T>());
                uri = page?.LinkTo(LinkRel.NextPage);
            }
        }
        catch (HttpRequestException e)
        {
            // Here uri is the page that failed, not the first one; errors other than
            // HttpRequestException pass through unchanged.
            _logger.Error($"Could not read {uri}", e);
            throw new CouldNotConnectToProviderException(e.Message);
        }

        return all;
    }

    /// <summary>
    /// Only access_token is read from the token response; its other fields are ignored.
    /// </summary>
    private class Token
    {
        [JsonPropertyName("access_token")] public string AccessToken { get; set; }
    }
}
