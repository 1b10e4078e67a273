/*
 * Polling parameter container whose only added call, Tickle, takes an unsigned master key.
 */
using TormeVan.Parameters.Common;

namespace TormeVan.Parameters.MasterMode
{
    public interface IModeRefreshParameter : IPollingParameterContainer
    {
        void Tickle(uint masterKey);
    }
}
