/*
 * Bundles what a truck selection page opens with: the action the page performs, the page data type
 * for the base class, whether editing is allowed and, optionally, a load to edit.
 */
using TormeVan.Maui.Features.TruckOperations.Enums;
using TormeVan.Common.Enums;
using TormeVan.Maui.Utils.ViewModelAttributes;
using TormeVan.Farm.FarmObjects;
namespace TormeVan.Maui.Features.TruckOperations.Models

{
    public class SelectTruckPageViewModelAttributes : BaseViewModelAttributes
    {
        public readonly SelectTruckPageViewModelAction PageAction;
        public readonly ILoad? LoadToEdit;
        public readonly bool AllowEditing;

        /// <summary>
        /// The action comes first and allowEditing has no default here, so every caller must state
        /// both.
        /// </summary>
        public SelectTruckPageViewModelAttributes(SelectTruckPageViewModelAction pageAction,
                                                  PageDataType pageDataType,
                                                  bool allowEditing,
                                                  ILoad? loadToEdit = null) : base(pageDataType)
        {
            PageAction = pageAction;
            AllowEditing = allowEditing;
            LoadToEdit = loadToEdit;
        }
    }
}
