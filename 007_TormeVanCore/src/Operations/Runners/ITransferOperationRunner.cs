using TormeVan.Core.Master;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.TransferOperations;

namespace TormeVan.Core.Operations.Runners;

/// <summary>
/// Runs one queued transfer operation against the local transfer data of the given data manager and
/// reports the outcome as a PendingOperationResult.
/// </summary>
public interface ITransferOperationRunner
{
    /// <summary>
    /// Runs the pending operation locally
    /// </summary>
    /// <param name="transferOperation">the operation to run</param>
    /// <param name="dataManager">the master data manager used to get local copies of data files (such as UNLOAD0) when
    /// running unload operations.</param>
    /// <returns>Whether or not the operation executed sucessfully.</returns>
    Task<PendingOperationResult> Run(ITransferOperation transferOperation, IDataManager dataManager);
}
