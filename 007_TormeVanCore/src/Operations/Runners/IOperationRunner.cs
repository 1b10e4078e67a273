using TormeVan.Core.Master;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Core.Operations.Runners;

/// <summary>
/// Encapsulates all local operation execution.
/// </summary>
public interface IOperationRunner
{
    /// <summary>
    /// Runs the pending operation locally
    /// </summary>
    /// <param name="operation">the operation to run</param>
    /// <param name="dataManager">the master data manager used to get local copies of data files (such as UNLOAD0) when
    /// running unload operations.</param>
    /// <returns>Whether or not the operation executed sucessfully.</returns>
    Task<PendingOperationResult> ApplyPendingOperation(IPendingOperation operation, IDataManager dataManager);
}
