/*
 * Raises separate parameter-result events for setting the spout Z minimum hard stop and the spout
 * Z maximum hard stop.
 */
using System;
using TormeVan.Common.Enums;

namespace TormeVan.Core.Communication
{
    public interface ISetSpoutZHardStopsResultListener
    {
        event EventHandler<ParameterResult> SpoutZMinHardstopResultReceived;
        event EventHandler<ParameterResult> SpoutZMaxHardstopResultReceived;
    }

}
