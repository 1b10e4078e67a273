/*
 * Forwards a UEF operation to the IUefOperations method that matches its action and returns that
 * result unchanged. Unlike the farm and transfer runners, it does not save a data file or log
 * anything. The whole operation is passed on, not just a payload object.
 */
using TormeVan.Common.Enums;
using TormeVan.Core.Master;
using TormeVan.Core.Operations.Uef;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.UefOperations;

namespace TormeVan.Core.Operations.Runners;

/// <summary>
/// UefOperationRunner for IUefOperation
/// </summary>
public class UefOperationRunner : IUefOperationRunner
{
    private readonly IUefOperations _uefOperations;

    /// <summary>
    /// initializes IUefOperations _uefOperations
    /// </summary>
    /// <param name="uefOperations"></param>
    public UefOperationRunner(IUefOperations uefOperations)
    {
        _uefOperations = uefOperations;
    }

    /// <summary>
    /// UefOperationRunner
    /// </summary>
    /// <param name="operation"></param>
    /// <param name="dataManager"></param>
    /// <returns> Task PendingOperationResult </returns>
    public async Task<PendingOperationResult> Run(IUefOperation operation, IDataManager dataManager)
    {
        // Stays NoResult when the action has no case below.
        PendingOperationResult result = PendingOperationResult.NoResult;
        // There is no default case, so any other action leaves the switch with NoResult.
        switch (operation.Action)
        {
            case SimpleAction.Add:
                result = await _uefOperations.Add(operation, dataManager);
                break;
            case SimpleAction.Delete:
                result = await _uefOperations.Delete(operation, dataManager);
                break;
            case SimpleAction.Edit:
                result = await _uefOperations.Edit(operation, dataManager);
                break;
            case SimpleAction.AssignNewId:
                result = await _uefOperations.AssignNewId(operation, dataManager);
                break;

        }

        // The result is returned as is, with no Success check or save.
        return result;
    }
}
