/*
 * Declares one event raised with the ControllerFileToPull value that was updated.
 */
using TormeVan.Common.Enums;

namespace TormeVan.Core.Services
{
    public interface IViewOnlyFileUpdateCheckerService
    {
        event EventHandler<ControllerFileToPull> ControllerFileUpdated;
    }
}
