/*
 * Reports whether the connected controller's application version matches the one this app expects.
 */
using RenviRio.Communication;

namespace Velmezo.SD7.App.Maui.Utils.Services
{
    public class CheckVersionService : ICheckVersionService
    {
        public bool CheckControllerAppVersionMatch(IDeviceConnection deviceConnection, IVelmezoSavedProperties velmezoSavedProperties)
        {
            var currentAppVersion = deviceConnection.DeviceInformation.ApplicationSoftwareVersion;
            var expectedAppVersion = velmezoSavedProperties.ExpectedControllerVersion;
            // Only Major, Minor and Patch are compared, so a differing Build still counts as a
            // match.
            return currentAppVersion.Major == expectedAppVersion.Major && currentAppVersion.Minor == expectedAppVersion.Minor &&
                   currentAppVersion.Patch == expectedAppVersion.Patch;
        }
    }
}
