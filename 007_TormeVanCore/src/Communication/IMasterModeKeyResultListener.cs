/*
 * Raises an event carrying the parameter result of a master mode refresh request.
 */
using TormeVan.Common.Enums;
using System;

namespace TormeVan.Core.Communication
{
    public interface IMasterModeKeyResultListener
    {
        event EventHandler<ParameterResult> SetMasterModeRefreshResultReceived;
    }
}
