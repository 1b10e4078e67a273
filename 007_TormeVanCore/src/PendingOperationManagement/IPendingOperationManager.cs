using System.ComponentModel;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Core.PendingOperationManagement;

/// <summary>
/// Encapsulates the logic of a pending operation manager, that manages queueing pending operations,
/// requesting their execution, and then saving.
/// </summary>
public interface IPendingOperationManager : INotifyPropertyChanged, IPendingOperationQueuer
{
    /// <summary>
    /// Event that is raised when the operation asynchronous operation of queueing a operation is complete.
    /// The operation has been queued and the list has been saved.
    /// </summary>
    event EventHandler<EventArgs> OperationQueued;
    
    /// <summary>
    /// Event raised when the execution permission has been requested within the ui. This is intended
    /// to automatically prompt the user for permission for a new dirt file to be downloaded from an affiliate of the
    /// farm controller (such as truck controller or site controller), if allowed and it received the current files from the
    /// controller. This is to prevent prompting the user multiple times, at minimum once when the files are <br/>
    ///  - Pulled from the controller, <br/>
    ///  - Operations performed on them <br/>
    ///  - and requesting the permission to overwrite the syvofen with this new edited file.
    /// </summary>
    event EventHandler<EventArgs> ExecutePermissionRequested;
    
    /// <summary>
    /// Event raised when the permission has been granted/denied to execute operations (to download a new pending.txt) to the controller.
    /// </summary>
    event EventHandler<bool> ExecutePermissionSet;
    /// <summary>
    /// Event raised when all operations are executed successfully during a sequence of operations. This event is raised
    /// if permission is granted to execute them and the operations are executed successfully.
    /// </summary>
    event EventHandler<bool> AllOperationsExecutedSuccessfully;

    /// <summary>
    /// True if the permission has been granted to execute operations from the Android Device to the controller (permission given to overwrite pending.bin with a new 'current' version of the file.), false otherwise.
    /// </summary>
    bool HasExecutePermission { get; }
    
    /// <summary>
    /// Grant the permission to execute pending operations from the android device to the remote controller # Raises <see cref="ExecutePermissionSet"/> && <seealso cref="AllOperationsExecutedSuccessfully"/> (Hold state).
    /// </summary>
    void GrantExecutePermission();
    /// <summary>
    /// Deny the permission to execute pending operations from the android device to the remote controller # Raises <see cref="ExecutePermissionSet"/>.
    /// </summary>
    void DenyExecutePermission();
    /// <summary>
    /// Request the permission to overwrite pending.bin from the Android device to the remote controller # Raises <see cref="ExecutePermissionRequested"/>.
    /// </summary>
    void RequestExecutePermission();

    /// <summary>
    /// True if there are pending operations to be executed.
    /// </summary>
    bool HasUnexecutedOperations { get; }
    
    /// <summary>
    /// True if the current operation is considered a ReadOnly command (such as moving a file to archive, not readonly is considered
    /// for things like modifying to delete the local unload file, etc.)
    /// </summary>
    bool HasReadOnlyCommands { get; }

    /// <summary>
    /// The pending operations, as the pending operations page lists them.
    /// </summary>
    PendingOperations Pending { get; }

    /// <summary>
    /// True if there are any items in the pending.txt file.
    /// </summary>
    bool PendingItemsExist { get; }

    /// <summary>
    /// Try to get the next operation that is esxecuteable.
    /// </summary>
    /// <param name="outOperation"> The out operation query value to pass.</param>
    /// <param name="readOnlyPendingActive">if the pending_readOnly.bin file is active</param>
    /// <returns>True if an operation is available</returns>
    bool TryGetNextOperation(out IPendingOperation outOperation, bool readOnlyPendingActive);

    /// <summary>
    /// Initializes the pending operations from the file.
    /// </summary>
    Task InitializeFromFile();

    /// <summary>
    /// Saves anything remaining in the list to file.
    /// </summary>
    Task SaveToFile();

    /// <summary>
    /// Clears anything that has been applied operation flag from the list. # Prereq: applied operations flag must be applied first
    /// </summary>
    Task ClearSuccessfullyExecuted();

    /// <summary>
    /// Clear all operations that have been flagged from removal from the list # Prereq: remove operations flag must be applied first
    /// </summary>
    Task ClearFlaggedForRemoval();
}
