/*
 * Backs a page that toggles five controller logging categories and purges old controller log
 * files. Each command is generated from a private method by the toolkit's RelayCommand attribute,
 * and all of them share one CanExecute gate: connected as master and the page-local toggle flag
 * set. The flag is raised on appearing, cleared on disappearing and cleared while a purge runs, so
 * the gate follows the page lifecycle.
 */
using Common.Tools;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Core.ModeManager;
using TormeVan.Core.Services;
using TormeVan.Parameters.Logging;

namespace TormeVan.Maui.Features.Controller.Pages;

public partial class SetLoggingPageViewModel : BasePageViewModel
{
	private readonly IPurgeControllerLogFilesService _purgeControllerLogFilesService;
	private bool _toggleAllowed;
	private readonly global::Common.Logging.ILog _logger;

	public ILoggingParameter LoggingParameter { get; }

	/// <summary>
	/// Both conditions must hold; for example, a master connection while the page is hidden yields
	/// false.
	/// </summary>
	private bool IsConnectedAsMasterAndToggleAllowed => OperationModeManager.IsConnectedAsMaster && _toggleAllowed;

	public SetLoggingPageViewModel(
		ILogProvider logProvider,
		ILoggingParameter loggingControlParameter,
		IPurgeControllerLogFilesService purgeControllerLogFilesService,
		BasePageService basePageService) : base(basePageService)
	{
		_purgeControllerLogFilesService = purgeControllerLogFilesService;
		_logger = logProvider.GetLogger<SetLoggingPageViewModel>();
		LoggingParameter = loggingControlParameter;
	}

	public override Task OnAppearingAsync()
	{
		_toggleAllowed = true;
		// Prompts the purge command to requery its CanExecute now that the flag is true.
		RemoveOldControllerLogsCommand.NotifyCanExecuteChanged();
		return base.OnAppearingAsync();
	}

	public override Task OnDisappearingAsync()
	{
		_toggleAllowed = false;
		return base.OnDisappearingAsync();
	}

	[RelayCommand(CanExecute = nameof(IsConnectedAsMasterAndToggleAllowed))]
	private void ToggleGenericLogging()
	{
		LoggingParameter.ToggleGenericLoggingEnabled();
	}

	[RelayCommand(CanExecute = nameof(IsConnectedAsMasterAndToggleAllowed))]
	private void ToggleWeightLogging()
	{
		LoggingParameter.ToggleWeightLoggingEnabled();
	}

	[RelayCommand(CanExecute = nameof(IsConnectedAsMasterAndToggleAllowed))]
	private void ToggleDriveLogging()
	{
		LoggingParameter.ToggleDriveLoggingEnabled();
	}

	[RelayCommand(CanExecute = nameof(IsConnectedAsMasterAndToggleAllowed))]
	private void ToggleAugerLogging()
	{
		LoggingParameter.ToggleAugerLoggingEnabled();
	}

	[RelayCommand(CanExecute = nameof(IsConnectedAsMasterAndToggleAllowed))]
	private void ToggleLoadLogging()
	{
		LoggingParameter.ToggleLoadLoggingEnabled();
	}

	[RelayCommand(CanExecute = nameof(IsConnectedAsMasterAndToggleAllowed))]
	private async Task RemoveOldControllerLogs()
	{
		var yesNo = await DisplayQuestionAlertYesNoAsync(
			"Are you sure?",
			"Remove Controller Logs");
		// Declining the prompt leaves the flag and the log files untouched.
		if(!yesNo)
			return;

		// Saves the flag so the finally block restores the value from before the purge rather than
		// forcing true.
		var toggleAllowed = _toggleAllowed;
		_toggleAllowed = false;
		var progressDialog = CreateProgressDialog("Removing Controller Logs...");
		try
		{
			await  _purgeControllerLogFilesService.Purge();
		}
		finally
		{
			// Runs even if Purge throws, so the dialog is closed and disposed and the flag is
			// restored.
			progressDialog.Hide();
			progressDialog.Dispose();
			_toggleAllowed = toggleAllowed;
		}
	}
}
