/*
 * Holds the selected truck and the load to add, plus the page data type passed to the base, as
 * read-only input for the truckload selection page's view model.
 */
using TormeVan.Maui.Utils.ViewModelAttributes;
using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;

namespace Velmezo.SyvofenApp.Maui.Features.UnloadOperations.Models;

public class TruckloadSelectForUnloadPageViewModelAttributes : BaseViewModelAttributes
{
    public readonly Truck SelectedTruck;
    public readonly Load LoadToAdd;
    public TruckloadSelectForUnloadPageViewModelAttributes(PageDataType pageDataType, Truck selectedTruck, Load loadToAdd) : base(pageDataType)
    {
        SelectedTruck = selectedTruck;
        LoadToAdd = loadToAdd;
    }
}
