/*
 * Clears active data locally and on the controller, and advances the controller's active-data
 * container.
 */
using System.Threading.Tasks;

namespace TormeVan.Core.Archives.Services
{
    public interface IClearActiveDataService
    {
        Task<bool> ClearLocalActiveData();
        bool ClearControllerActiveData();
        Task<bool> IncrementActiveDataContainerOnController();
    }
}
