/*
 * Holds a display name alongside a device connection, both set once in the constructor and
 * read-only afterwards.
 */
using RenviRio.Communication;

namespace TormeVan.Maui.Features.Controller.Models;

public class DeviceConnectionDisplayObject
{
    public DeviceConnectionDisplayObject(string name, IDeviceConnection connection)
    {
        Name = name;
        DeviceConnection = connection;
    }

    public string Name { get; }
    public IDeviceConnection DeviceConnection { get; }
}
