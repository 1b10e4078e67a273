namespace TormeVan.Core.Master;

/// <summary>
/// These are the status codes used in conjunction with <see cref="MasterDataEventArgs"/>
/// </summary>
public enum MasterDataStatusCode
{
    /// <summary>
    /// The state machine executed the entire process of synchronizing the data between the local
    /// android file system and the associated controller (if connected).
    /// </summary>
    OK,
    /// <summary>
    /// The Parameters Check timed out, control is transitioned back to <see cref="MasterDataState"/>.Disconnected
    /// </summary>
    TIMED_OUT,
}
