/*
 * Posts farm object updates to the cloud as JSON over the injected HttpClient. The URL is built
 * from CloudSettings read once in the constructor.
 */
using TormeVan.Cloud.Models;
using Microsoft.Extensions.Options;
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace TormeVan.Cloud.Services;

public class CloudApiService : ICloudApiService
{
    private readonly HttpClient _httpClient;
    private readonly CloudSettings _settings;

    public CloudApiService(HttpClient httpClient, IOptions<CloudSettings> options)
    {
        _httpClient = httpClient;
        _settings = options.Value;
    }

    public async Task SendFarmObjectUpdateAsync(FarmObjectsData data)
    {
        var content = new StringContent(JsonSerializer.Serialize(data), Encoding.UTF8, "application/json");

        // Plain string concatenation, so the separator between base and endpoint must come from
        // the settings.
        var response = await _httpClient.PostAsync(_settings.ApiBase + _settings.UplinkEndpoint, content);
        // Throws HttpRequestException on any non-2xx status, so failures reach the caller as
        // exceptions.
        response.EnsureSuccessStatusCode();
    }
}
