/*
 * Raises an event with the parameter result of setting the reverse spout Z sensor.
 */
using TormeVan.Common.Enums;
using System;

namespace TormeVan.Core.Communication
{
    public interface ISetReverseSpoutZSensorResultListener
    {
        event EventHandler<ParameterResult> ReverseSpoutZSensorResultReceived;
    }
}
