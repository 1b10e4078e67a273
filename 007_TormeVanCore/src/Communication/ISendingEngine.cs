/*
 * Exposes polling and low-bandwidth switches, and raises an event when low-bandwidth mode is
 * updated.
 */
using System;

namespace TormeVan.Core.Communication
{
    public interface ISendingEngine
    {
        bool Polling { get; set; }

        bool LowBandwidthMode { get; set; }

        event EventHandler<bool> LowBandwidthModeUpdated;
    }
}
