/*
 * Declares taking loads plus a FarmInfo and returning the loads with names added.
 */
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Core.Services
{
    public interface IUnloadNameUpdaterService
    {
        IEnumerable<ILoad> AddNamesToUnloads(IEnumerable<ILoad> unloads, FarmInfo farmInfo);
    }
}
