/*
 * Declares one asynchronous check that reports internet connectivity as a bool.
 */
namespace TormeVan.Core.Services
{
    public interface IHasInternetService
    {
        Task<bool> CheckForInternetConnection();
    }
}
