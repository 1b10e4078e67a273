/*
 * Decides whether the connected controller's application software version equals the version
 * stored as expected in the saved properties.
 */
using TormeVan.Common;
using RenviRio.Communication;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Farm.FarmObjects;
using RenviRio.FileOperations.Transactions;
using TormeVan.Farm.PendingOperations;
using Acr.UserDialogs;
using TormeVan.Maui;
using RenviRio.Protocol.Messages.DataPages;
using RenviRio.Communication.Wifi.Adapter;

namespace TormeVan.Maui.Utils.Services;

public class CheckVersionService : ICheckVersionService
{
    public bool CheckControllerAppVersionMatch(IDeviceConnection deviceConnection, IVelmezoSavedProperties velmezoSavedProperties)
    {
        var connectedVersion    = deviceConnection.DeviceInformation.ApplicationSoftwareVersion;
        var expectedVersion     = velmezoSavedProperties.ExpectedControllerVersion;

        // Only Major, Minor and Patch are compared, so 2.4.1 matches an expected 2.4.1 even if any
        // further version fields differ.
        return connectedVersion.Major == expectedVersion.Major &&
               connectedVersion.Minor == expectedVersion.Minor &&
               connectedVersion.Patch == expectedVersion.Patch;
    }
}
