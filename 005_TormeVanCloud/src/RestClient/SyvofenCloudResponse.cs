using System.Net;

namespace TormeVan.Cloud.RestClient;

/// <summary>A cloud call's HTTP status and body.</summary>
public class SyvofenCloudResponse
{
    public HttpStatusCode StatusCode { get; set; }
    public bool Success => (int)StatusCode >= 200 && (int)StatusCode <= 299;
    public string JsonResponse { get; set; }
}
