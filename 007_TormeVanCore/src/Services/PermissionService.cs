using TormeVan.Common.SavedProperties;

namespace TormeVan.Core.Services
{
    /// <summary>
    /// The app's shell opens only once the terms and conditions are accepted.
    /// </summary>
    public class PermissionService : IPermissionService
    {
        private readonly IVelmezoSavedProperties _savedProperties;

        public PermissionService(IVelmezoSavedProperties savedProperties)
        {
            _savedProperties = savedProperties;
        }

        public Task<bool> CheckIfTermsAndConditionsAccepted() => Task.FromResult(_savedProperties.AcceptedTermsAndConditions);
    }
}
