using TormeVan.Core.Master;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Core.Operations.FarmInfoObject;

/// <summary>
/// Applies farm info operations to the local farm info held by the given data manager. Every method
/// returns a PendingOperationResult rather than throwing, so the caller can decide whether the
/// queued operation is done. Edit and Remove act on an existing item, and Clear removes every item
/// of one type for the delete-all option. UpdateId replaces an item's guid with the id the
/// controller generated, while AssignNewId gives a fresh guid to an item that duplicates another's
/// id.
/// </summary>
public interface IFarmInfoOperations
{
    /// <summary>
    /// Adds an item to the local farminfo file
    /// </summary>
    /// <param name="addOperation"></param>
    /// <param name="dataManager"></param>
    PendingOperationResult Add(IFarmOperation addOperation, IDataManager dataManager);
    /// <summary>
    /// Edits an item from the local farminfo file
    /// </summary>
    /// <param name="editOperation"></param>
    /// <param name="dataManager"></param>
    PendingOperationResult Edit(IFarmOperation editOperation, IDataManager dataManager);

    /// <summary>
    /// Removes an item from the local farminfo file
    /// </summary>
    /// <param name="removeOperation"></param>
    /// <param name="dataManager"></param>
    PendingOperationResult Remove(IFarmOperation removeOperation, IDataManager dataManager);
    /// <summary>
    /// Selects an item from the local farminfo file
    /// </summary>
    /// <param name="selectOperation"></param>
    /// <param name="dataManager"></param>
    PendingOperationResult Select(IFarmOperation selectOperation, IDataManager dataManager);
    
    /// <summary>
    /// Clears (removes) all items of a specific type in the local farminfo file. This is for the 'delete all' option on the farminfo configuration
    /// </summary>
    /// <param name="clearOperation"></param>
    /// <param name="dataManager"></param>
    PendingOperationResult Clear(IFarmOperation clearOperation, IDataManager dataManager);

    /// <summary>
    /// Updates an Id (guid) for the farminfo operation. This is to match a controller id that is generated.
    /// </summary>
    /// <param name="updateIdOperation"></param>
    /// <param name="dataManager"></param>
    PendingOperationResult UpdateId(IFarmOperation updateIdOperation, IDataManager dataManager);
    
    /// <summary>
    /// Assigns a new Id (guid) for the farminfo operation. This is to make a new id in a duplicate case
    /// </summary>
    /// <param name="updateIdOperation"></param>
    /// <param name="dataManager"></param>
    PendingOperationResult AssignNewId(IFarmOperation updateIdOperation, IDataManager dataManager);
}
