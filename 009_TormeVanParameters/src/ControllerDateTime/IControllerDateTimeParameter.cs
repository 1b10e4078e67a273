/*
 * Polling container that exposes the controller's date and time, which can be read or set, plus a
 * SetDateTime method.
 */
using TormeVan.Parameters.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.ControllerDateTime;

public interface IControllerDateTimeParameter : IPollingParameterContainer
{
    DateTime ControllerDateTime { get; set; }

    void SetDateTime(DateTime dateTime);
}
