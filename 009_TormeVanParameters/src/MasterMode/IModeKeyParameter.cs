/*
 * Polling container for a key stored on the controller: read it as a uint, set a new one, and
 * receive StoredKeyUpdated notifications.
 */
using TormeVan.Parameters.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.MasterMode;

public interface IModeKeyParameter : IPollingParameterContainer
{
    event EventHandler<uint> StoredKeyUpdated;

    uint ControllerStoredKey { get;}

    void SetKey(uint newKey);
}
