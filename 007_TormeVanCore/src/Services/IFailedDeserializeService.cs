namespace TormeVan.Core.Services;

/// <summary>
/// Interface that defines a service responding to the failed Unload deserialize ( UEF ) event.
/// </summary>
public interface IFailedDeserializeService
{
    /// <summary>
    /// Processes the failed Unload deserialize of a given UEF.  This method will often prompt
    /// the user regarding issues found with a UEF.
    /// </summary>
    /// <param name="UefFileName">Name of the failed deserialize UEF file.</param>
    Task<bool> HandleFailedDeserializedUEF(string UefFileName);
}
