/*
 * Returns the archive for a given close time, creating an empty one when none exists. An existing
 * header is found through the archive-listing service and returned with its loaded data. Otherwise
 * a folder for the selected cart and close time is created, and a Complete archive is written
 * there and returned. It holds the current farm info and no unloads or transfers.
 */
using TormeVan.Common.Enums;
using TormeVan.Common.Extensions;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.Archives.DataModels;
using TormeVan.Core.FileIO;
using TormeVan.Core.Master;
using TormeVan.Farm.FarmObjects;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace TormeVan.Core.Archives.Services
{
    public class CreateArchiveService : ICreateArchiveService
    {
        #region Constructors

        public CreateArchiveService(
            IArchiveFileIOService archiveFileIoService,
            IGetArchiveService getArchiveService,
            IVelmezoSavedProperties velmezoSavedProperties,
            ILocalFileIO localFileIo,
            IMasterDataManager dataManager)
        {
            _archiveFileIoService = archiveFileIoService;
            _getArchiveService = getArchiveService;
            _velmezoSavedProperties = velmezoSavedProperties;
            _localFileIo = localFileIo;
            _dataManager = dataManager;
        }

        #endregion

        #region Fields

        private readonly IArchiveFileIOService _archiveFileIoService;
        private readonly IGetArchiveService _getArchiveService;
        private readonly IVelmezoSavedProperties _velmezoSavedProperties;
        private readonly ILocalFileIO _localFileIo;
        private readonly IMasterDataManager _dataManager;

        #endregion

        #region Methods

        public async Task<Archive> CreateIfNotExist(System.DateTime archiveToCreateDateTime)
        {
            // Takes the first header whose close time matches by EqualsUptoSeconds; if several
            // match, the first one listed wins.
            var existingHeader = _getArchiveService.GetArchiveHeaders().FirstOrDefault(a=> a.CloseDateTimeUtc.EqualsUptoSeconds(archiveToCreateDateTime));

            if (existingHeader != null)
            {
                return new Archive
                {
                    Header = existingHeader,
                    Data = await _getArchiveService.LoadArchiveDataForHeader(existingHeader)
                };
            }

            var archivePath = _archiveFileIoService.GetArchivePathWithCloseDate(_velmezoSavedProperties.SelectedCartGuid, archiveToCreateDateTime);

            // The directory is created only when missing, so an existing folder with no listed
            // header is reused.
            if (!_localFileIo.DirectoryExists(archivePath))
            {
                _localFileIo.CreateDirectory(archivePath);
            }

            // The header's close time is the argument, not the current clock, and its Name is left
            // unset.
            var archive = new Archive
            {
                Header = new ArchiveHeader
                {
                    Status = ArchiveStatus.Complete,
                    CartGuid = _velmezoSavedProperties.SelectedCartGuid,
                    CloseDateTimeUtc = archiveToCreateDateTime
                },
                Data = new ArchiveData
                {
                    FarmInfo = _dataManager.FarmInfo,
                    Unloads = new ObservableCollection<Load>(),
                    BinTransfers = new ObservableCollection<BinTransfer>()
                }
            };
            // Data and header go to season_data.bin and season_header.bin in the close-date
            // folder, and the in-memory archive is returned without being read back.
            _archiveFileIoService.WriteArchiveToFile(archive, archivePath, "season_data.bin", "season_header.bin");
            return archive;
        }

        #endregion
    }
}
