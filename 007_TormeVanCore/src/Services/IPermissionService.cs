/*
 * Declares an asynchronous check reporting whether terms and conditions were accepted.
 */
namespace TormeVan.Core.Services
{
    public interface IPermissionService
    {
        Task<bool> CheckIfTermsAndConditionsAccepted();
    }
}
