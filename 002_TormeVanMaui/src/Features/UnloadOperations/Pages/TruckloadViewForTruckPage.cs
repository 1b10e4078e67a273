using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.UnloadOperations.Pages;

/// <summary>
/// A user page for viewing truckloads for a truck given TruckName
/// </summary>
public partial class TruckloadViewForTruckPage : BasePage
{
    /// <summary>
    /// Constructor requires view model of type <see cref="TruckloadViewForTruckPageViewModel"/>
    /// </summary>
    public TruckloadViewForTruckPage(TruckloadViewForTruckPageViewModel vm)
        : base(vm, "")
    {
        InitializeComponent();
        // The XAML bindings, including each row's UnitSettings lookup by ancestor view-model type,
        // resolve against this context.
        BindingContext = vm;
    }
}
