/*
 * Polling parameter container that resets the controller, with RESTART as the default reset flags,
 * and sets the master-data initialize state and the file-restore state.
 */
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;

namespace TormeVan.Parameters.MemoryControl
{
    public interface IMemoryControlParameter : IPollingParameterContainer
    {
        void ResetController(ResetFlags flags = ResetFlags.RESTART);
        void SetMasterDataState(MasterDataInitializeState state);
        void SetFileRestoreState(ControllerRestoreState state);
    }
}
