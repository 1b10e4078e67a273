/*
 * Declares one asynchronous purge of controller log files with a bool result.
 */
namespace TormeVan.Core.Services
{
    public interface IPurgeControllerLogFilesService
    {
        Task<bool> Purge();
    }
}
