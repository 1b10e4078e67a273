namespace TormeVan.Cloud.Models;

/// <summary>
/// The PusherSettings section of the app's settings file. The REST client's base URL is ApiBase
/// unless the saved CloudBaseUrlOverride names another.
/// </summary>
public class CloudSettings
{
    public string ApiBase { get; set; }
    /// <summary>Joined to ApiBase as it stands, so it starts with a slash.</summary>
    public string UplinkEndpoint { get; set; }
}
