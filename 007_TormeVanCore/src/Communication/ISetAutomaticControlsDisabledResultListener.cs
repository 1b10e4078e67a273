/*
 * Raises an event with the parameter result of setting automatic controls disabled.
 */
using TormeVan.Common.Enums;
using System;

namespace TormeVan.Core.Communication
{
    public interface ISetAutomaticControlsDisabledResultListener
    {
        event EventHandler<ParameterResult> AutomaticControlsDisabledResultReceived;
    }
}
