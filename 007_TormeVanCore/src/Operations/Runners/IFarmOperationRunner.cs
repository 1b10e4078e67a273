using TormeVan.Core.Master;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Core.Operations.Runners;

/// <summary>
/// This interface is intended to encapsulate operation execution logic for farminfo operations.
/// </summary>
public interface IFarmOperationRunner
{
    /// <summary>
    /// Runs the pending operation locally
    /// </summary>
    /// <param name="operation">the operation to run</param>
    /// <param name="dataManager">the master data manager used to get local copies of data files (such as UNLOAD0) when
    /// running unload operations.</param>
    /// <returns>Whether or not the operation executed sucessfully.</returns>
    Task<PendingOperationResult> Run(IFarmOperation operation, IDataManager dataManager);
}
