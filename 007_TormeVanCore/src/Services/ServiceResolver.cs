/*
 * Chooses, for a page's data type, which implementation of each data service the page uses: the
 * archive side when the type is Archive, and the master side for any other value. Each getter is a
 * single comparison against PageDataType.Archive, so a new PageDataType value would be routed to
 * the master side. The resolver holds only the injected instances and returns the same instance on
 * every call.
 */
using TormeVan.Common.Enums;
using TormeVan.Core.Archives.Services;
using TormeVan.Core.Master;
using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;

namespace TormeVan.Core.Services
{
    /// <summary>
    /// Hands a page the services of the data it shows: the current (master) data or an archive.
    /// </summary>
    public class ServiceResolver : IServiceResolver
    {
        private readonly IMasterDataManager _masterDataManager;
        private readonly IArchiveDataManager _archiveDataManager;
        private readonly IOperationModeManager _operationModeManager;
        private readonly IArchiveConnectionValidator _archiveConnectionValidator;
        private readonly IPendingOperationManager _pendingOperationManager;
        private readonly IArchivePendingOperationQueuer _archivePendingOperationQueuer;
        private readonly IMasterDataFileIO _masterDataFileIO;

        public ServiceResolver(IMasterDataManager masterDataManager, IArchiveDataManager archiveDataManager,
            IOperationModeManager operationModeManager, IArchiveConnectionValidator archiveConnectionValidator,
            IPendingOperationManager pendingOperationManager, IArchivePendingOperationQueuer archivePendingOperationQueuer,
            IMasterDataFileIO masterDataFileIO)
        {
            _masterDataManager = masterDataManager;
            _archiveDataManager = archiveDataManager;
            _operationModeManager = operationModeManager;
            _archiveConnectionValidator = archiveConnectionValidator;
            _pendingOperationManager = pendingOperationManager;
            _archivePendingOperationQueuer = archivePendingOperationQueuer;
            _masterDataFileIO = masterDataFileIO;
        }

        public IDataManager GetDataManager(PageDataType dataType) =>
            dataType == PageDataType.Archive ? _archiveDataManager : _masterDataManager;

        /// <summary>
        /// On the master side, the operation mode manager acts as the connection validator.
        /// </summary>
        public IConnectionValidator GetMasterConnectionValidator(PageDataType pageDataType) =>
            pageDataType == PageDataType.Archive ? _archiveConnectionValidator : _operationModeManager;

        /// <summary>
        /// On the master side, the queuer is the pending operation manager itself.
        /// </summary>
        public IPendingOperationQueuer GetPendingOperationQueuer(PageDataType pageDataType) =>
            pageDataType == PageDataType.Archive ? _archivePendingOperationQueuer : _pendingOperationManager;

        /// <summary>
        /// For Archive, the archive data manager is returned as the file IO too, so this getter and
        /// GetDataManager return the same object.
        /// </summary>
        public IDataFileIO GetDataFileIO(PageDataType pageDataType) =>
            pageDataType == PageDataType.Archive ? _archiveDataManager : _masterDataFileIO;
    }
}
