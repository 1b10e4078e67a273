using TormeVan.Core.ModeManager;
using TormeVan.Core.PendingOperationManagement;

namespace TormeVan.Core.Archives.Services
{
    /// <summary>
    /// The connection check that archive pages use in place of the controller's.
    /// </summary>
    public interface IArchiveConnectionValidator : IConnectionValidator
    {
    }

    /// <summary>
    /// Queues operations on an archive: they are applied at once to the archive's data.
    /// </summary>
    public interface IArchivePendingOperationQueuer : IPendingOperationQueuer
    {
    }
}
