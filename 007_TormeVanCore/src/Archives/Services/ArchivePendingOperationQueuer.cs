/*
 * Applies pending operations to archive data through the operation runner. After each successful
 * operation it recomputes accumulated weights and saves the unloads or transfers file the
 * operation touched. Failures are logged one by one, and each public call shows at most one
 * ArchiveUpdateFailed alert.
 */
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Core.DataModels;
using TormeVan.Core.Operations.Runners;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.TransferOperations;
using TormeVan.Farm.UefOperations;

namespace TormeVan.Core.Archives.Services
{
    public class ArchivePendingOperationQueuer: IArchivePendingOperationQueuer 
    {
        private readonly IArchiveDataManager _archiveDataManager;
        private readonly IOperationRunner _operationRunner;
        private readonly IUserDialogs _userDialogs;
        private readonly ILog _logger;
        

        public PendingOperations Pending { get; } = new PendingOperations();

        public ArchivePendingOperationQueuer(IArchiveDataManager archiveDataManager,
                                             IOperationRunner operationRunner,
                                             ILogProvider logProvider,
                                             IUserDialogs userDialogs)
        {
            _archiveDataManager = archiveDataManager;
            _operationRunner = operationRunner;
            _userDialogs = userDialogs;
            _logger = logProvider.GetLogger<ArchivePendingOperationQueuer>();
        }

        /// <summary>
        /// The alert is awaited, so this call does not finish until the user has dismissed it.
        /// </summary>
        public async Task QueueOperation(IPendingOperation operation)
        {
            var result = await RunOperation(operation);

            if(result != PendingOperationResult.Success)
            {
                _logger.Error($"Error applying operation {operation.OperationName} on {operation.OperatedObjectType}");
                await _userDialogs.AlertAsync(ResourceStrings.ArchiveUpdateFailed);
            }
        }

        /// <summary>
        /// Runs the operations strictly one after another in list order, and a failure does not
        /// stop the operations after it. Only one alert is shown, at the end, however many
        /// operations failed; an empty list shows none.
        /// </summary>
        public async Task QueueOperations(List<IPendingOperation> operations)
        {
            var anOperationFailed = false;
            foreach(var operation in operations)
            {
                var result = await RunOperation(operation);

                if(result != PendingOperationResult.Success)
                {
                    anOperationFailed = true;
                    _logger.Error($"Error applying operation {operation.OperationName} on {operation.OperatedObjectType}");
                }
            }

            if(anOperationFailed)
            {
                await _userDialogs.AlertAsync(ResourceStrings.ArchiveUpdateFailed);
            }
        }

        private async Task<PendingOperationResult> RunOperation(IPendingOperation operation)
        {
            var result = await _operationRunner.ApplyPendingOperation(operation, _archiveDataManager);

            if (result == PendingOperationResult.Success)
            {
                // Weights are recomputed before the save, so the file that gets written already
                // holds the updated totals.
                await _archiveDataManager.UpdateAccumulatedWeights();
                // Only unload and transfer operations cause a save here; any other operation type
                // changes data without writing a file. An operation that implements both
                // interfaces is saved only as an unload, because the first matching case wins.
                switch (operation)
                {
                    case IUefOperation unload:
                        await _archiveDataManager.SaveDataFile(MasterDataFile.Unloads, unload.NewEntry);
                        break;
                    case ITransferOperation transfer:
                        await _archiveDataManager.SaveDataFile(MasterDataFile.Transfers, transfer.Transfer);
                        break;
                }
            }

            return result;
        }

    }
}
