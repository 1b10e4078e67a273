/*
 * Asynchronously purges the named UEF files on the controller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TormeVan.Core.Archives.Services
{
    public interface IUefPurgeService
    {
        Task PurgeUefFilesOnController(List<string> fileNames);
    }

}
