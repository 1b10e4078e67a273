using TormeVan.Common.Enums;
using TormeVan.Core.Master;
using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;

namespace TormeVan.Core.Services
{
    /// <summary>
    /// A service resolver that takes all the class type and returns other objects based on the data type
    /// </summary>
    public interface IServiceResolver
    {
        /// <summary>
        /// Each getter picks its implementation by page data type, so one page keeps manager,
        /// validator, queuer and file I/O consistent.
        /// </summary>
        IDataManager GetDataManager(PageDataType dataType);

        IConnectionValidator GetMasterConnectionValidator(PageDataType pageDataType);

        IPendingOperationQueuer GetPendingOperationQueuer(PageDataType pageDataType);
        IDataFileIO GetDataFileIO(PageDataType pageDataType);
    }
}
