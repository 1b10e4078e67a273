namespace TormeVan.Farm.PendingOperations
{
    /// <summary>
    /// A change to the farm data that waits in the queue until it can be applied.
    /// </summary>
    public interface IPendingOperation
    {
        Guid Id { get; set; }

        bool Executed { get; set; }

        PendingOperationResult OperationResult { get; set; }

        /// <summary>
        /// What the operation does and to what kind of record, for display and logs.
        /// </summary>
        string OperationName { get; }

        string OperatedObjectType { get; }
    }

    /// <summary>
    /// An entry the user can mark to be dropped from the queue.
    /// </summary>
    public interface IFlagForRemoval
    {
        bool FlagForRemoval { get; set; }
    }
}
