/*
 * Raises an event with the parameter result of setting the reverse gate sensor.
 */
using TormeVan.Common.Enums;
using System;

namespace TormeVan.Core.Communication
{
    public interface ISetReverseGateSensorResultListener
    {
        event EventHandler<ParameterResult> ReverseGateSensorResultReceived;
    }
}
