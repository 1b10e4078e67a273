/*
 * Holds what a truck form page opens with: the page data type for the base class, the form action
 * and, optionally, the truck to edit.
 */
using TormeVan.Maui.Features.TruckOperations.Enums;
using TormeVan.Farm.FarmObjects;
using TormeVan.Common.Enums;
using TormeVan.Maui.Utils.ViewModelAttributes;

namespace TormeVan.Maui.Features.TruckOperations.Models
{
    public class TruckFormPageViewModelAttributes : BaseViewModelAttributes
    {
        /// <summary>
        /// These public fields are not readonly, so their values can be reassigned after
        /// construction.
        /// </summary>
        public TruckFormPageViewModelAction Action;
        public Truck? TruckToEdit;

        public TruckFormPageViewModelAttributes(PageDataType pageDataType,
            TruckFormPageViewModelAction action, Truck? truckToEdit = null) : base(pageDataType)
        {
            Action = action;
            TruckToEdit = truckToEdit;
        }
    }
}
