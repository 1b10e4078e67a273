using TormeVan.Core.Master;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.UefOperations;

namespace TormeVan.Core.Operations.Runners;

/// <summary>
/// Runs one queued unload operation against the local unload files of the given data manager and
/// reports the outcome as a PendingOperationResult.
/// </summary>
public interface IUefOperationRunner
{
    /// <summary>
    /// Runs the pending operation locally
    /// </summary>
    /// <param name="operation">the operation to run</param>
    /// <param name="dataManager">the master data manager used to get local copies of data files (such as UNLOAD0) when
    /// running unload operations.</param>
    /// <returns>Whether or not the operation executed sucessfully.</returns>
    Task<PendingOperationResult> Run(IUefOperation operation, IDataManager dataManager);
}
