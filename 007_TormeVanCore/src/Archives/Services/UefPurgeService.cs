/*
 * Deletes older UEF files from the controller, keeping the highest-numbered ones. It remembers
 * deleted names in the saved properties for the selected cart. PurgeUefFilesOnController checks
 * the controller listing and forgets remembered names that appear on the controller again. It then
 * validates the caller's list, orders it by UEF number descending and passes everything past the
 * first five to PurgeTask. PurgeTask adds each deleted or not-found name to the shared purged set
 * and saves the set back.
 */
using Common.Logging;
using Common.Tools;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.DataModels;
using TormeVan.Core.FileIO;
using RenviRio.FileOperations;
using System.Text.RegularExpressions;

namespace TormeVan.Core.Archives.Services;

public class UefPurgeService : IUefPurgeService
{
	public UefPurgeService(ILogProvider logProvider, IVelmezoSavedProperties velmezoSavedProperties, IControllerFileIO controllerFileIo)
	{
		_logger = logProvider.GetLogger<UefPurgeService>();
		_velmezoSavedProperties = velmezoSavedProperties;
		_controllerFileIo = controllerFileIo;

		// Loaded once per instance and may be null, which the purge method tolerates.
		_purgedUefFiles = _velmezoSavedProperties.SelectedCartPurgedUefFiles;
	}


	public async Task PurgeUefFilesOnController(List<string> fileList)
	{
		if (fileList.Count == 0)
		{
			_logger.Warn("Purge file list is empty");
			return;
		}

		(FileOperationResultCode resultCode, var controllerDirectoryListing) = await _controllerFileIo.GetControllerDirectoryListingWithControllerResult();

		if (resultCode != FileOperationResultCode.Success)
		{
			_logger.Warn("Directory listing incomplete. Skip over purging");
			return;
		}

		if (controllerDirectoryListing.Any(f => f.Name.Equals("unloads.bin")))
		{
			_logger.Warn("Unload splitting not completed. Do not purge UEFs yet");
			return;
		}

		var listToCheck = controllerDirectoryListing.Where(f => Regex.IsMatch(f.Name, UEFRegex))
		                                            .Select(f => f.Name)
		                                            .ToList();

		// Example: purged {uef_3.dl, uef_4.dl} with uef_4.dl listed on the controller leaves
		// {uef_3.dl}, so uef_4.dl can be deleted again.
		_purgedUefFiles = new HashSet<string>(_purgedUefFiles?.Except(listToCheck) ?? Array.Empty<string>());

		// Each name must both begin with uef_ and match the pattern; a single bad name aborts the
		// whole purge.
		bool isFileListValid = fileList.All(f => f.StartsWith("uef_") && Regex.IsMatch(f, UEFRegex));

		if (!isFileListValid)
		{
			_logger.Warn("File list contains files that are not valid UEF files. " + string.Join(",", fileList));
			return;
		}

		// The descending sort is by UEF number: "uef_10.dl" sorts before "uef_9.dl".
		IEnumerable<string> filesMinusAlreadyPurged = fileList.OrderByDescending(f => UefNumber(f).Length)
		                                                      .ThenByDescending(f => UefNumber(f), StringComparer.Ordinal)
		                                                      .Except(_purgedUefFiles);

		// This counts the full list, already-purged names included; with exactly five, execution
		// continues but Skip leaves nothing.
		if (fileList.Count < UefFilesToKeepOnController)
		{
			_logger.Info("No UEF files to purge at this time");
			return;
		}

		// Example: uef_1 to uef_8, none purged, sort as 8 down to 1; skipping five deletes uef_3,
		// uef_2 and uef_1.
		List<string> filesToDelete = filesMinusAlreadyPurged.Skip(UefFilesToKeepOnController)
		                                                    .ToList();

		if (filesToDelete.Any())
		{
			await Task.Run(() => PurgeTask(filesToDelete));
		}
	}


	private async Task PurgeTask(List<string> filesToDelete)
	{
		_logger.Info($"Deleting UEF files from controller: {string.Join(",", filesToDelete)}");
		IReadOnlyList<ControllerFileOperationResultData> results = await _controllerFileIo.RemoveFilesFromControllerWithRetries(filesToDelete, 3, 1000);
		foreach (ControllerFileOperationResultData result in results)
		{
			switch (result.ResultCode)
			{
				case ControllerFileOperationResult.Success:
					_purgedUefFiles.Add(result.FileName);
					_logger.Info($"{result.FileName} deleted from controller");
					break;
				case ControllerFileOperationResult.FileNotFound:
					// A missing file is treated as already purged, so it is not retried.
					_logger.Warn($"Delete of {result.FileName} failed with {result.ResultCode}. File possibly already deleted. Adding it to Purged file list");
					_purgedUefFiles.Add(result.FileName);
					break;
				default:
					_logger.Warn($"Delete of {result.FileName} failed with {result.ResultCode}");
					break;
			}
		}

		_velmezoSavedProperties.SelectedCartPurgedUefFiles = _purgedUefFiles;
	}


	private static string UefNumber(string fileName)
	{
		// Group 2 is the digit run; trimming zeros turns "uef_007.dl" into "7", so the
		// length-then-ordinal sort follows numeric size.
		return Regex.Match(fileName, UEFRegex).Groups[2].Value.TrimStart('0');
	}


	private readonly ILog _logger;
	private readonly IVelmezoSavedProperties _velmezoSavedProperties;
	private readonly IControllerFileIO _controllerFileIo;
	private const int UefFilesToKeepOnController = 5;

	private const string UEFRegex = @"\b(uef_)(\d+)(.dl)";
	/// <summary>
	/// Not readonly because the purge method replaces the set after reconciling it with the
	/// controller listing.
	/// </summary>
	private HashSet<string> _purgedUefFiles;
}
