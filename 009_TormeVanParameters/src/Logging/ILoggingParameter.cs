/*
 * Polling container for five logging categories. Each category has an enabled flag and a toggle
 * that takes no value, so every call flips the current state. These names parallel the
 * GENERIC_LOGGING to LOAD_LOGGING ids.
 */
using TormeVan.Parameters.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.Logging;

public interface ILoggingParameter: IPollingParameterContainer 
{
    bool GenericLoggingEnabled { get; }
    bool WeightLoggingEnabled { get; }
    bool DriveLoggingEnabled { get; }
    bool AugerLoggingEnabled { get; }
    bool LoadLoggingEnabled { get; }
    void ToggleGenericLoggingEnabled();
    void ToggleWeightLoggingEnabled();
    void ToggleDriveLoggingEnabled();
    void ToggleAugerLoggingEnabled();
    void ToggleLoadLoggingEnabled();
}
