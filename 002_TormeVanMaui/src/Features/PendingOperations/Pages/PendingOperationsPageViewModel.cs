/*
 * View model for a page of pending operations, whose commands flag entries for removal, remove the
 * flagged ones, or grant or deny the manager's permission to execute them. It keeps no state of
 * its own: the list, the flags and the permission all live in the injected pending operation
 * manager. Some commands show a toast, and cancel navigates home.
 */
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Core.PendingOperationManagement;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.TransferOperations;
using TormeVan.Farm.UefOperations;
using Microsoft.Maui.Controls;

namespace TormeVan.Maui.Features.PendingOperations.Pages;

public partial class PendingOperationsPageViewModel : BasePageViewModel
{
    public IPendingOperationManager PendingOperationManager { get; }
    IUserDialogs ToastService { get; }
    IPageNavigationService NavigationService { get; }

    public IUnitSettings UnitSettings { get; }

    public PendingOperationsPageViewModel(IPendingOperationManager pendingOperationManager, IUserDialogs toastService,
        IPageNavigationService navigationService, IUnitSettings unitSettings, BasePageService basePageService) : base(basePageService)
    {
        PendingOperationManager = pendingOperationManager;
        ToastService = toastService;
        NavigationService = navigationService;
        UnitSettings = unitSettings;
    }

    /// <summary>
    /// Flags every pending operation for removal, or, when all are flagged already, none.
    /// </summary>
    [RelayCommand]
    private void ToggleSelectAll()
    {
        var pending = PendingOperationManager.Pending.PendingList;
        // Any unflagged entry makes this true, so every entry gets flagged; only a fully flagged
        // list clears all flags. On an empty list All returns true, so nothing changes.
        var flag = !pending.All(o => o.FlagForRemoval);
        pending.ForEach(o => o.FlagForRemoval = flag);
    }

    [RelayCommand]
    private async Task Clear()
    {
        await PendingOperationManager.ClearFlaggedForRemoval();
        ToastService.Toast("Flagged operations removed");
    }

    [RelayCommand]
    private async Task Cancel()
    {
        // Execution is denied before navigating home.
        PendingOperationManager.DenyExecutePermission();
        await NavigateHome();
    }

    [RelayCommand]
    private void ExecutePendingOperations()
    {
        PendingOperationManager.GrantExecutePermission();
        // Permission is granted even when nothing is pending; only the toast text depends on
        // HasUnexecutedOperations.
        ToastService.Toast(PendingOperationManager.HasUnexecutedOperations ? "Executing pending operations" : "There are no pending operations!");
    }
}
