using RenviRio.Communication;
using RenviRio.Protocol;

namespace Velmezo.SD7.App.Maui.Utils.Services
{
    /// <summary>
    /// Checks whether a connected device's controller application version matches the version
    /// stored in the saved properties.
    /// </summary>
    public interface ICheckVersionService
    {
        bool CheckControllerAppVersionMatch(IDeviceConnection deviceConnection, IVelmezoSavedProperties velmezoSavedProperties);
    }
}
