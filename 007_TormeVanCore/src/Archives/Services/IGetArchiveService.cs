/*
 * Lists archive headers and asynchronously loads the archive data for one chosen header.
 */
using TormeVan.Farm.FarmObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TormeVan.Core.Archives.Services
{
    public interface IGetArchiveService
    {
        IEnumerable<ArchiveHeader> GetArchiveHeaders();
        Task<ArchiveData> LoadArchiveDataForHeader(ArchiveHeader archiveHeader);
    }
}
