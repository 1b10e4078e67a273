/*
 * Turns relative paths into absolute URIs and sends GET or JSON POST requests. It returns the
 * status code and body text and does not throw on non-success codes. Each request reads the base
 * URL and bearer token from the saved properties at send time, so a changed override or new login
 * applies to the next call.
 */
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Extensions.Options;
using TormeVan.Cloud.Models;
using TormeVan.Common.SavedProperties;

namespace TormeVan.Cloud.RestClient;

/// <summary>
/// Sends the cloud calls over HTTP to CloudSettings' ApiBase, or to the saved CloudBaseUrlOverride
/// when one is set, with the saved bearer token once the user has logged in.
/// </summary>
public class SyvofenCloudRestClient : IRestClient
{
    /// <summary>
    /// One HttpClient lives as long as this client and carries all its requests.
    /// </summary>
    private readonly HttpClient _httpClient = new();
    private readonly IVelmezoSavedProperties _velmezoSavedProperties;
    private readonly IOptions<CloudSettings> _cloudSettings;

    public SyvofenCloudRestClient(IVelmezoSavedProperties velmezoSavedProperties, IOptions<CloudSettings> cloudSettings)
    {
        _velmezoSavedProperties = velmezoSavedProperties;
        _cloudSettings = cloudSettings;
    }

    public Task<SyvofenCloudResponse> GetAsync(string url) => SendAsync(new HttpRequestMessage(HttpMethod.Get, ToUri(url)));

    public Task<SyvofenCloudResponse> PostAsync(string url, string json) =>
        SendAsync(new HttpRequestMessage(HttpMethod.Post, ToUri(url)) { Content = new StringContent(json, Encoding.UTF8, "application/json") });

    private Uri ToUri(string url)
    {
        var baseUrl = string.IsNullOrEmpty(_velmezoSavedProperties.CloudBaseUrlOverride) ? _cloudSettings.Value.ApiBase : _velmezoSavedProperties.CloudBaseUrlOverride;
        // Trailing slashes are trimmed from the base and the path is appended unchanged, so a base
        // ending "/v1/" and url "/sync" give ".../v1/sync"; the url must start with a slash.
        return new Uri(baseUrl.TrimEnd('/') + url);
    }

    private async Task<SyvofenCloudResponse> SendAsync(HttpRequestMessage request)
    {
        var token = _velmezoSavedProperties.CloudBearerToken;
        // With no saved token the request goes out without an Authorization header.
        if (!string.IsNullOrEmpty(token))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

        // The body is read into a string before the response is disposed, so the result outlives
        // it.
        using var response = await _httpClient.SendAsync(request);
        return new SyvofenCloudResponse { StatusCode = response.StatusCode, JsonResponse = await response.Content.ReadAsStringAsync() };
    }
}
