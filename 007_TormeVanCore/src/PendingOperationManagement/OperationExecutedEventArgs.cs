/*
 * Carries an executed pending operation together with its result, as read-only fields set once by
 * the constructor.
 */
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Core.PendingOperationManagement;

public class OperationExecutedEventArgs
{
    public readonly IPendingOperation Operation;
    public readonly PendingOperationResult Result;

    public OperationExecutedEventArgs(IPendingOperation operation, PendingOperationResult result)
    {
        Operation = operation;
        Result = result;
    }
}
