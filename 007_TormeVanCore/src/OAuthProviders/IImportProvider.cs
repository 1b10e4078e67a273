using TormeVan.Core.Integrations;
using v3 = TormeVan.Core.Integrations.RallaRia.v3;

namespace TormeVan.Core.OAuthProviders;

/// <summary>
/// Imports organizations and fields from the agricultural cloud service. Authorization must finish
/// first: get the authorization URL, let the user sign in, then pass the returned verifier code to
/// SetVerifierCode before loading organizations or fields. When a call needs access that is not yet
/// granted, AccessRequired is raised so the UI can start authentication; if the user declines, the
/// request is treated as denied. GetFieldsWithFarmAndClient takes the organization chosen from the
/// loaded list and a status filter of Active, Archived or All.
/// </summary>
public interface IImportProvider
{
    /// <summary>
    /// Asynchronously retrieves the user authorization URL for accessing organizations via the RallaRia API.
    /// </summary>
    /// <returns>A URL string for user authorization, or null if an error occurs.</returns>
    Task<string> GetUserAuthoriseUrl();

    /// <summary>
    /// Sets a verifier code and loads organizations associated with the code.
    /// </summary>
    /// <param name="code">The verifier code used for authentication.</param>
    /// <returns>A Task containing a List of Organization objects.</returns>
    Task<List<v3.Organization>> SetVerifierCode(string code);

    /// <summary>
    /// Loads organizations asynchronously from the RallaRia API.
    /// </summary>
    /// <returns>A Task containing a list of Organization objects.</returns>
    Task<List<v3.Organization>> LoadOrganizations();

    /// <summary>
    /// Event that is raised when access is required but not available.
    /// This event is used to notify the need to authenticate the user.
    /// The UI should listen for this event and initiate the authentication process.
    /// The UI might show a confirmation dialog and, if confirmed by the user, route to the page for authentication, otherwise, the request will have been denied.
    /// </summary>
    event EventHandler<AccessRequiredEventArgs> AccessRequired;

    /// <summary>
    /// Launches a task to webscrape data from the RallaRia website using the API V3 (latest API) for the Organization and farm data with the specified 'status' (such as Active, Archived, or All).
    /// </summary>
    /// <param name="organization">the organization to retrieve the farm and field data for</param>
    /// <param name="status">the status of the farm (Active, Archived, All)</param>
    Task<List<v3.Field>> GetFieldsWithFarmAndClient(v3.Organization organization, string status);
}
