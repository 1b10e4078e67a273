using TormeVan.Core.DataModels;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Core.PendingOperationManagement;

/// <summary>
/// Encapsulates the queueing logic of the pending operation manager. 
/// </summary>
public interface IPendingOperationQueuer
{
    /// <summary>
    /// The pending operations to perform local and remote.
    /// </summary>
    PendingOperations Pending { get; }

    /// <summary>
    /// Method to queue the operation to be executed locally and remotely if in master mode
    /// </summary>
    /// <param name="_operation"></param>
    Task QueueOperation(IPendingOperation _operation);
    
    /// <summary>
    /// Method to queue the list of operations to be executed locally and remotely if in master mode
    /// </summary>
    /// <param name="_operations"></param>
    Task QueueOperations(List<IPendingOperation> _operations);
}
