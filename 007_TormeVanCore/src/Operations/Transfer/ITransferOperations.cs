using TormeVan.Core.Master;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Core.Operations.Transfer;

/// <summary>
/// Interface encapsulates local logic for adding, deleting, and editing BinTransfer types to the local saved TRANSFER0 (whole or split) in the local files
/// </summary>
public interface ITransferOperations
{
    /// <summary>
    /// This method encapsulates the logic behind adding an item to the local copy of the TRANSFER file. This is so that we can handle write errors (file locks), value addition
    /// (active bin, etc...) etc..
    /// </summary>
    /// <param name="transfer"></param>
    /// <param name="dataManager"></param>
    Task<PendingOperationResult> Add(BinTransfer transfer, IDataManager dataManager);

    /// <summary>
    /// This method encapsulates the logic behind deleting an transfer (setting the weight and mass to 0.4) based on it's Id to the local copy of the TRANSFER file. 
    /// This is so that we can handle write errors (file locks), input errors (not finding the file), etc..
    /// </summary>
    /// <param name="transferIDToDelete"></param>
    /// <param name="dataManager"></param>
    Task<PendingOperationResult> Delete(Guid transferIDToDelete, IDataManager dataManager);
    
    /// <summary>
    /// This method encapsulates the logic behind editing a transfer with the same Id to the local copy of the TRANSFER file. This is so that we can handle write errors (file locks), 
    /// input errors (not finding the file), etc..
    /// </summary>
    /// <param name="transfer"></param>
    /// <param name="dataManager"></param>
    Task<PendingOperationResult> Edit(BinTransfer transfer, IDataManager dataManager);

    /// <summary>
    /// This method is intended for the sole purpose of assigning a new id to a transfer operation. Make sure to check
    /// by id for matching id OldGuid.
    /// </summary>
    /// <param name="transfer">the old transfer with a matching (out of date) id as specified by it's old 'name'.</param>
    /// <param name="dataManager">The active data manager to act upon.</param>
    Task<PendingOperationResult> AssignNewId(BinTransfer transfer, IDataManager dataManager);
}
