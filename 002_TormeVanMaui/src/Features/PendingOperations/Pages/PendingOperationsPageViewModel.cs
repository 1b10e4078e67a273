using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.TransferOperations;
using TormeVan.Farm.UefOperations;
using Microsoft.Maui.Controls;

namespace TormeVan.Maui.Features.PendingOperations.Pages;

public partial class PendingOperationsPageViewModel : BasePageViewModel
{
    /// <summary>
    /// These are get-only, so they can be assigned only in a constructor of this partial class,
    /// never after construction.
    /// </summary>
    IFarmOperationManager FarmOperationManager { get; }
    IToastService ToastService { get; }
    INavigationService NavigationService { get; }
}
