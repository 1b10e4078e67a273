/*
 * Routes a pending operation to the farm, UEF or transfer runner by the interface it implements,
 * stores that runner's result on the operation, and returns the same value. Cases are tested in
 * order, so an object implementing more than one of these interfaces goes to the first matching
 * case: farm, then UEF, then transfer. Any other operation type throws ArgumentException and
 * leaves OperationResult unchanged.
 */
using TormeVan.Core.Master;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.TransferOperations;
using TormeVan.Farm.UefOperations;

namespace TormeVan.Core.Operations.Runners;

/// <summary>
/// OperationRunner for PendingOperation types
/// </summary>
public class OperationRunner : IOperationRunner
{
    private readonly IFarmOperationRunner _farmOperationRunner;
    private readonly IUefOperationRunner _uefOperationRunner;
    private readonly ITransferOperationRunner _transferOperationRunner;

    /// <summary>
    /// initializes IFarmOperationRunner _farmOperationRunner,
    ///            IUefOperationRunner _uefOperationRunner,
    ///            ITransferOperationRunner _transferOperationRunner
    /// </summary>
    /// <param name="farmOperationRunner"></param>
    /// <param name="uefOperationRunner"></param>
    /// <param name="transferOperationRunner"></param>
    public OperationRunner(IFarmOperationRunner farmOperationRunner,
                           IUefOperationRunner uefOperationRunner,
                           ITransferOperationRunner transferOperationRunner)
    {
        _farmOperationRunner = farmOperationRunner;
        _uefOperationRunner = uefOperationRunner;
        _transferOperationRunner = transferOperationRunner;
    }

    /// <summary>
    /// ApplyPendingOperation for operation types IFarmOperation, IUefOperation, ITransferOperation
    /// </summary>
    /// <param name="operation"></param>
    /// <param name="dataManager"></param>
    /// <returns> Task PendingOperationResult </returns>
    public async Task<PendingOperationResult> ApplyPendingOperation(IPendingOperation operation, IDataManager dataManager)
    {
        // Type pattern matching picks the first case whose interface the runtime object
        // implements, so the order of the cases decides the route.
        switch (operation)
        {
            case IFarmOperation farmOp:
                {
                    // The result is written back onto the operation so any code holding the
                    // operation object can read the outcome later.
                    operation.OperationResult = await _farmOperationRunner.Run(farmOp, dataManager);
                }
                break;
            case IUefOperation uefOp:
                {
                    operation.OperationResult = await _uefOperationRunner.Run(uefOp, dataManager);
                }
                break;
            case ITransferOperation farmTransferOp:
                {
                    operation.OperationResult = await _transferOperationRunner.Run(farmTransferOp, dataManager);
                }
                break;
            default:
                {
                    // Unknown operation kinds fail loudly and are not given a result value.
                    throw new ArgumentException("argument operation is invalid.");
                }
        }

        // Returns the value just stored, which matches what the chosen runner returned.
        return operation.OperationResult;
    }
}
