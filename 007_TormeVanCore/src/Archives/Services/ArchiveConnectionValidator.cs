/*
 * Reports both master-connection checks as true on every read, with no state or inputs.
 */
using TormeVan.Core.ModeManager;

namespace TormeVan.Core.Archives.Services
{
    public class ArchiveConnectionValidator : IArchiveConnectionValidator
    {
        public bool IsConnectedAsMaster => true;

        public bool IsMasterConnected => true;
    }
}
