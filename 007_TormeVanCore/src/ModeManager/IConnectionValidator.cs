namespace TormeVan.Core.ModeManager;

/// <summary>
/// Exposes properties that read the current connection status that reflect it in various ways (connected as master, connected as slave, etc.)
/// </summary>
public interface IConnectionValidator
{
    /// <summary>
    /// True if the controller is connected as master, false otherwise.
    /// </summary>
    bool IsConnectedAsMaster { get; }

    /// <summary>
    /// True if the controller's mode reflects that it is in Master mode, False Otherwise.
    /// </summary>
    bool IsMasterConnected { get; }
}
