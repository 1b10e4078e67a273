using TormeVan.Core.Master;
using TormeVan.Farm.PendingOperations;
using TormeVan.Farm.UefOperations;

namespace TormeVan.Core.Operations.Uef;

/// <summary>
/// Interface encapsulates local logic for adding, deleting, and editing unloads (both weighed and unweighed) to the local saved UNLOAD_n in the local files
/// </summary>
public interface IUefOperations
{
    /// <summary>
    /// This method encapsulates the logic behind adding an unload to the local copy of the UNLOAD file. This is so that we can handle write errors (file locks), value addition
    /// (active bin, etc...) etc..
    /// </summary>
    /// <param name="operation"></param>
    /// <param name="dataManager"></param>
    Task <PendingOperationResult> Add(IUefOperation operation, IDataManager dataManager);

    /// <summary>
    /// This method encapsulates the logic behind deleting an unload (based on it's Id) to the local copy of the UNLOAD file. This is so that we can handle write errors (file locks), 
    /// input errors (not finding the file), etc..
    /// </summary>
    /// <param name="operation"></param>
    /// <param name="dataManager"></param>
    Task<PendingOperationResult> Delete(IUefOperation operation, IDataManager dataManager);

    /// <summary>
    /// This method encapsulates the logic behind editing an unload with the same Id to the local copy of the UNLOAD file. This is so that we can handle write errors (file locks), 
    /// input errors (not finding the file), etc..
    /// </summary>
    /// <param name="operation"></param>
    /// <param name="dataManager"></param>
    Task<PendingOperationResult> Edit(IUefOperation operation, IDataManager dataManager);

    /// <summary>
    /// This method is intended for the sole purpose of assigning a new id to a unload operation. Make sure to check
    /// by id for matching id OldGuid.
    /// </summary>
    /// <param name="operation">the old unload with a matching (out of date) id as specified by it's old 'name'.</param>
    /// <param name="dataManager">The active data manager to act upon.</param>
    Task<PendingOperationResult> AssignNewId(IUefOperation operation, IDataManager dataManager);
}
