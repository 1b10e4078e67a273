using TormeVan.Maui.Features.Compartment.Pages;
using TormeVan.Maui.Modals.SelectionList;
using TormeVan.Maui.Utils.Extensions;
using TormeVan.Maui.Utils.Navigation;
using TormeVan.Common.Enums;
using RenviRio.Communication;
using Microsoft.Maui.Layouts;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace TormeVan.Maui.Features.Dashboard.Pages;

public partial class DashboardPage : BasePage
{

    /// <summary>
    /// Event handlers must return void, so this is async void; an exception thrown past the await
    /// is not returned to a caller and surfaces on the UI thread.
    /// </summary>
    private async void OnTruckImageTapped(object? sender, TappedEventArgs args)
    {
        // With no tap arguments the handler returns and no popup opens.
        if (args == null)
            return;

        // The popup opens at the tapped view, or with no anchor when the sender is not a View, and
        // marks the active truck as the current choice.
        await DisplayPopupItemSelectionAsync(
            sender as View,
            items: ActiveFarmObjects.Trucks,
            selectedItem: ActiveFarmObjects.ActiveTruck,
            onItemSelected: async (selectedTruck) => await ViewModel.SelectTruckCommand.ExecuteAsync(selectedTruck)
        );
    }
}
