/*
 * Applies a transfer operation by choosing a TransferOperations method from its action. When the
 * result is Success, it writes the whole transfer list to the transfers data file. The in-memory
 * changes made by TransferOperations are persisted only here. Unlisted actions leave NoResult, so
 * nothing is saved.
 */
using Common.Logging;
using Common.Tools;
using TormeVan.Common.Enums;
using TormeVan.Core.Master;
using TormeVan.Core.Operations.Transfer;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.TransferOperations;

namespace TormeVan.Core.Operations.Runners;

/// <summary>
/// TransferOperationRunner for ITransferOperation
/// </summary>
public class TransferOperationRunner : ITransferOperationRunner
{
    private readonly ILog _logger;
    private readonly ITransferOperations _transferOperations;

    /// <summary>
    /// initializes ILog _logger, ITransferOperations _transferOperations
    /// </summary>
    /// <param name="logProvider"></param>
    /// <param name="transferOperations"></param>
    public TransferOperationRunner(ILogProvider logProvider, ITransferOperations transferOperations)
    {
        _logger = logProvider.GetLogger<TransferOperationRunner>();
        _transferOperations = transferOperations;
    }

    /// <summary>
    /// TransferOperationRunner
    /// </summary>
    /// <param name="transferOperation"></param>
    /// <param name="dataManager"></param>
    /// <returns> Task PendingOperationResult </returns>
    public async Task<PendingOperationResult> Run(ITransferOperation transferOperation, IDataManager dataManager)
    {
        // NoResult remains when no case matches, and that also blocks the save below.
        PendingOperationResult result = PendingOperationResult.NoResult;

        switch (transferOperation.Action)
        {
            case SimpleAction.Add:
                result = await _transferOperations.Add(transferOperation.Transfer, dataManager);
                break;
            case SimpleAction.Delete:
                // Delete takes only the Id, while the other actions take the full transfer object.
                result = await _transferOperations.Delete(transferOperation.Transfer.Id, dataManager);
                break;
            case SimpleAction.Edit:
                result = await _transferOperations.Edit(transferOperation.Transfer, dataManager);
                break;
            case SimpleAction.AssignNewId:
                result = await _transferOperations.AssignNewId(transferOperation.Transfer, dataManager);
                break;
            default:
                // Unhandled actions fall through with NoResult and are neither saved nor logged.
                break;
        }

        // Success from Add, Delete, Edit or AssignNewId triggers the save; NoOperation or
        // AddFailedDuplicateId leaves the file as it was.
        if (result == PendingOperationResult.Success)
        {
            // ToList takes a snapshot of the current Transfers collection, which is passed to the
            // save.
            await dataManager.DataFileIO.SaveDataFile(MasterDataFile.Transfers, dataManager.Transfers.ToList());
        }

        return result;
    }
}
