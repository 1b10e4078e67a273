/*
 * Adds, deletes, edits and repairs duplicate Ids in the transfer list held by the data manager.
 * Transfers are matched by their Guid Id, and each method reports a PendingOperationResult. None
 * of these methods save a file; the transfer runner writes the list after a Success. Add rejects
 * an Id already present. Delete marks the transfer rather than removing it. Edit replaces the
 * stored entry. AssignNewId gives one duplicate a new Guid in place.
 */
using Common.Logging;
using Common.Tools;
using TormeVan.Core.Master;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Core.Operations.Transfer;

/// <summary>
/// Operations for log transfers
/// </summary>
public class TransferOperations : ITransferOperations
{
    /// <summary>
    /// logger
    /// </summary>
    public ILog _logger;

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="logProvider"></param>
    public TransferOperations(ILogProvider logProvider)
    {
        _logger = logProvider.GetLogger<TransferOperations>();
    }

    /// <summary>
    /// Add
    /// </summary>
    /// <param name="transfer"></param>
    /// <param name="dataManager"></param>
    /// <returns>
    /// PendingOperationResult
    /// </returns>
    public async Task<PendingOperationResult> Add(BinTransfer transfer, IDataManager dataManager)
    {
        PendingOperationResult result = PendingOperationResult.NoResult;

        // Enforces unique Ids on add; if the list already has a transfer with this Id, nothing is
        // added and the runner does not save.
        if (dataManager.Transfers.Any(t => t.Id.Equals(transfer.Id)))
        {
            result = PendingOperationResult.AddFailedDuplicateId;
        }
        else
        {
            // The collection expression wraps the single transfer in a one-element collection for
            // the bulk add method.
            await dataManager.AddTransfersToTransferList([transfer]);
            result = PendingOperationResult.Success;
        }

        return result;
    }

    /// <summary>
    /// Delete
    /// </summary>
    /// <param name="transferIDToDelete"></param>
    /// <param name="dataManager"></param>
    /// <returns>
    /// PendingOperationResult
    /// </returns>
    public async Task<PendingOperationResult> Delete(Guid transferIDToDelete, IDataManager dataManager)
    {
        PendingOperationResult result = PendingOperationResult.NoResult;

        // Takes the first transfer with this Id; a null Transfers collection gives null here and
        // leads to NoOperation.
        BinTransfer? transferToDelete = dataManager.Transfers?.FirstOrDefault(t => t.Id.Equals(transferIDToDelete));
        if (transferToDelete != null)
        {
            // Deletion goes through the data manager's marking method rather than removing the
            // entry from the list here.
            await dataManager.MarkTransferAsDeleted(transferToDelete);
            result = PendingOperationResult.Success;
        }
        else
        {
            // An Id that is not found gives NoOperation, not a failure, so the runner skips the
            // save.
            result = PendingOperationResult.NoOperation;
        }

        return result;
    }

    /// <summary>
    /// Edit
    /// </summary>
    /// <param name="transfer"></param>
    /// <param name="dataManager"></param>
    /// <returns>
    /// PendingOperationResult
    /// </returns>
    public async Task<PendingOperationResult> Edit(BinTransfer transfer, IDataManager dataManager)
    {
        PendingOperationResult result = PendingOperationResult.NoResult;

        BinTransfer? transferToEdit = dataManager.Transfers?.FirstOrDefault(t => t.Id.Equals(transfer.Id));
        if (transferToEdit != null)
        {
            // Removes the stored instance before adding the incoming one, so the list holds the
            // edited transfer instead of two entries with the same Id.
            dataManager.Transfers.Remove(transferToEdit);

            await dataManager.AddTransfersToTransferList([transfer]);

            result = PendingOperationResult.Success;
        }
        else
        {
            result = PendingOperationResult.NoOperation;
        }

        return result;
    }

    /// <summary>
    /// updates the duplicate transfer ID is one is found (do not allow dupes)
    /// </summary>
    /// <param name="transfer"></param>
    /// <param name="dataManager"></param>
    /// <returns></returns>
    public async Task<PendingOperationResult> AssignNewId(BinTransfer transfer, IDataManager dataManager)
    {
        PendingOperationResult result = PendingOperationResult.NoResult;

        // The search and the in-place update run inside Task.Run, and the lambda's result becomes
        // the awaited value.
        return await Task.Run(() =>
        {
            // GroupBy on a boolean splits the list into transfers that share this Id (key true)
            // and all others. The true group is used only when it has more than one member;
            // Skip(1) leaves the first untouched and takes the second. For example, with three
            // transfers sharing Id X, only the second gets a new Guid, so the third still shares X
            // until the next call.
            var duplicateIds = dataManager.Transfers?
                .GroupBy(t => t.Id == transfer.Id)
                .FirstOrDefault(group => group.Key && group.Count() > 1)?
                .Skip(1) // Skip the first transfer, keeping it unchanged
                .FirstOrDefault();                                

            if (duplicateIds != null)
            {
                // Changes the Id on the object stored in the list, so the list reflects the change
                // without any remove or add.
                duplicateIds.Id = Guid.NewGuid();
                duplicateIds.LastModifiedDate = DateTime.UtcNow;
                result = PendingOperationResult.Success;
                _logger.Info($"update duplicate Transfer Id from {transfer.Id} to {duplicateIds.Id} ");
            }
            else
            {
                // No duplicate means NoOperation, so the runner does not rewrite the file.
                result = PendingOperationResult.NoOperation;
            }

            return result;
        });
    }
}
