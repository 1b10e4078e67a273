/*
 * Holds the selected truck, plus the page data type passed to the base, as read-only input for the
 * truckload view page's view model.
 */
using TormeVan.Maui.Utils.ViewModelAttributes;
using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;

namespace Velmezo.SyvofenApp.Maui.Features.UnloadOperations.Models;

public class TruckloadViewForTruckPageViewModelAttributes : BaseViewModelAttributes
{
    public readonly Truck SelectedTruck;
    public TruckloadViewForTruckPageViewModelAttributes(PageDataType pageDataType, Truck selectedTruck) : base(pageDataType)
    {
        SelectedTruck = selectedTruck;
    }
}
