/*
 * Records one failed file name, its container id and retry count.
 */
namespace TormeVan.Common.SavedProperties;

public class FailedUefInformation
{
    public Guid ActiveDataContainerId { get; set; }

    public string UefFileName { get; set; }
    public int Retries { get; set; }
}
