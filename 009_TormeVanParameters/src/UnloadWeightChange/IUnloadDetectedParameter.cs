/*
 * Polling parameter container that raises UnloadDetected and passes the detected load as an ILoad.
 */
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.Common;

namespace TormeVan.Parameters.UnloadWeightChange
{
    public interface IUnloadDetectedParameter : IPollingParameterContainer
    {
        event EventHandler<ILoad> UnloadDetected;
    }
}
