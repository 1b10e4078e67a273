/*
 * Raises an event with the parameter result of setting the reverse pivot sensor.
 */
using TormeVan.Common.Enums;
using System;

namespace TormeVan.Core.Communication
{
    public interface ISetReversePivotSensorResultListener
    {
        event EventHandler<ParameterResult> ReversePivotSensorResultReceived;
    }
}
