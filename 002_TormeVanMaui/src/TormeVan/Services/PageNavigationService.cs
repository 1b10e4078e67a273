using Acr.UserDialogs;
using TormeVan.Maui.Features.Controller.Pages;
using TormeVan.Maui.Features.CloudSync.Pages;
using TormeVan.Maui.Features.PendingOperations.Pages;
using TormeVan.Maui.Features.UnloadOperations.Pages;
using TormeVan.Common.Enums;
using TormeVan.Core.ModeManager;
using TormeVan.Core.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace TormeVan.Services;

/// <summary>
/// Routes to feature pages through Shell, on the main thread; calibration and restore pages go only
/// through the master-mode check.
/// </summary>
public class PageNavigationService : IPageNavigationService
{
    private IOperationModeManager _modeManager;
    private readonly IUserDialogs _dialogs;

    public PageNavigationService(IOperationModeManager modeManager, Acr.UserDialogs.IUserDialogs dialogs)
    {
        _modeManager = modeManager;
        _dialogs = dialogs;
    }

    /// <summary>
    /// Shows a non-blocking alert when the mode is not Master, so callers return without navigating
    /// and without waiting for the user.
    /// </summary>
    bool HasMaster()
    {
        bool has = _modeManager.CurrentMode == ModeType.Master;
        if(!has)
            _dialogs.Alert(new AlertConfig() { Message = "Master Mode Required" });
        return has;
    }

    public async Task NavigateToRestorePage()
    {
        if (HasMaster())
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                // The GoToAsync task is not awaited inside the lambda, so the returned task
                // completes before the route change finishes.
                Shell.Current.GoToAsync($"{nameof(RestoreControllerPage)}");
            });
    }

    public async Task NavigateToAngleSensorCalibrationPage()
    {
        if (HasMaster())
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                Shell.Current.GoToAsync($"{nameof(AngleSensorCalibrationPreviewPage)}");
            });
    }

    public async Task NavigateToPendingOperationsPage()
    {
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            // The "//" prefix makes this an absolute route, replacing the navigation stack instead
            // of pushing onto it.
            Shell.Current.GoToAsync($"//{nameof(PendingOperationsPage)}");
        });
    }

    public async Task NavigateToLoadCellsPage()
    {
        if (HasMaster())
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                Shell.Current.GoToAsync($"{nameof(LoadCellCalibrationPage)}");
            });
    }

    public async Task NavigateToSoftwareUpdatePage()
    {
        // Skips navigation when the reprogramming page is already showing, so it is not pushed
        // twice. This check runs on the calling thread.
        if(Shell.Current.CurrentPage.GetType() == typeof(ReprogrammingPage))
        {
            return;
        } 
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            Shell.Current.GoToAsync($"{nameof(ReprogrammingPage)}");
        });
    }

    public async Task NavigateToCloudSyncPage()
    {
        await MainThread.InvokeOnMainThreadAsync(() =>
        {
            Shell.Current.GoToAsync($"{nameof(CloudSyncPage)}");
        });
    }
}
