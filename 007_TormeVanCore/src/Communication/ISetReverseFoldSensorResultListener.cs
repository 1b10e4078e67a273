/*
 * Raises an event with the parameter result of setting the reverse fold sensor.
 */
using TormeVan.Common.Enums;
using System;

namespace TormeVan.Core.Communication
{
    public interface ISetReverseFoldSensorResultListener
    {
        event EventHandler<ParameterResult> ReverseFoldSensorResultReceived;
    }
}
