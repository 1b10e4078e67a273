using CommunityToolkit.Maui.Views;
using TormeVan.Maui.Features.PendingOperations.Controls;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.TransferOperations;
using TormeVan.Farm.UefOperations;
using System.Runtime.CompilerServices;

namespace TormeVan.Maui.Features.PendingOperations.Pages;

public partial class PendingOperationsPage : BasePage
{
    /// <summary>
    /// Cells in the list find UnitSettings by walking up to a binding context of type
    /// PendingOperationsPageViewModel, so this view model must end up as the page's binding context
    /// or units won't resolve.
    /// </summary>
    public PendingOperationsPage(PendingOperationsPageViewModel vm)
        : base(vm)
    { }


}
