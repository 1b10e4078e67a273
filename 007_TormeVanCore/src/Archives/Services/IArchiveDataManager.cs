/*
 * A data manager with file IO that can be pointed at one chosen archive.
 */
using TormeVan.Core.Archives.DataModels;
using TormeVan.Core.Master;

namespace TormeVan.Core.Archives.Services
{
    public interface IArchiveDataManager : IDataManager, IDataFileIO
    {
        void SetArchive(Archive archive);
    }
}
