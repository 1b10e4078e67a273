/*
 * Declares one yes-or-no check taking a device connection and saved properties.
 */
using RenviRio.Communication;

using TormeVan.Common.SavedProperties;

namespace TormeVan.Maui.Utils.Services;

public interface ICheckVersionService
{
	bool CheckControllerAppVersionMatch(IDeviceConnection deviceConnection, IVelmezoSavedProperties velmezoSavedProperties);
}
