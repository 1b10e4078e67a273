/*
 * Reads archives for the currently selected cart. Headers come from the file IO service and are
 * filtered to valid ones. Data is loaded for a chosen header by its cart GUID and UTC close time.
 * If loading returns null, the user sees an alert and null is still returned, so callers must
 * handle it.
 */
using Acr.UserDialogs;
using TormeVan.Common;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.Archives.DataModels;
using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Core.Archives.Services;

public class GetArchiveService : IGetArchiveService
{
	public GetArchiveService(IArchiveFileIOService archiveFileIoService,
	                         IVelmezoSavedProperties velmezoSavedProperties,
	                         IUserDialogs userDialogs)
	{
		_archiveFileIoService = archiveFileIoService;
		_velmezoSavedProperties = velmezoSavedProperties;
		_userDialogs = userDialogs;
	}

	public IEnumerable<ArchiveHeader> GetArchiveHeaders()
	{
		// The selected cart GUID is read and the headers fetched on this call, but the Where
		// filter runs only when the result is enumerated.
		return _archiveFileIoService.GetArchiveHeadersForCart(_velmezoSavedProperties.SelectedCartGuid)
		                            .Where(x => x.Status == ArchiveStatus.Valid);
	}

	public async Task<ArchiveData?> LoadArchiveDataForHeader(ArchiveHeader archiveHeader)
	{
		ArchiveData? archiveData = _archiveFileIoService.LoadArchiveData(archiveHeader.CartGuid,
		                                                                 archiveHeader.CloseDateTimeUtc);

		if (archiveData == null)
		{
			// The alert is awaited before the null result is returned.
			await _userDialogs.AlertAsync(ResourceStrings.LoadArchiveDataFailedMessage, ResourceStrings.LoadArchiveFailed);
		}

		return archiveData;
	}

	private IArchiveFileIOService _archiveFileIoService;
	private IVelmezoSavedProperties _velmezoSavedProperties;
	private IUserDialogs _userDialogs;
}
