using TormeVan.Common.Enums;
using RenviRio.Communication;
using Microsoft.Maui.Layouts;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;

namespace TormeVan.Maui.Features.Dashboard.Pages;

public partial class DashboardPage : BasePage
{
    public DashboardPage(DashboardPageViewModel vm) : base(vm, "")
    {
        InitializeComponent();
        BindingContext = vm;
    }

    private DashboardPageViewModel ViewModel => (DashboardPageViewModel)BindingContext;

    // The truck popup offers the view model's trucks and marks its active one.
    private DashboardPageViewModel ActiveFarmObjects => ViewModel;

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
