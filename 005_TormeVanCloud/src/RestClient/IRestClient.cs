/*
 * Declares HTTP GET and POST calls, each returning a SyvofenCloudResponse.
 */
namespace TormeVan.Cloud.RestClient;

public interface IRestClient
{
    Task<SyvofenCloudResponse> GetAsync(string url);
    Task<SyvofenCloudResponse> PostAsync(string url, string json);
}
