/*
 * Carries the arguments for the crop form page: the page data type goes to the base, plus the form
 * action and an optional crop.
 */
using TormeVan.Maui.Features.CropOperations.Enums;
using TormeVan.Maui.Utils.ViewModelAttributes;
using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;

namespace Velmezo.SyvofenApp.Maui.Features.CropOperations.Models
{
    public class CropFormPageViewModelAttributes : BaseViewModelAttributes
    {
        public CropFormPageAction Action;

        /// <summary>
        /// Stays null unless a crop is passed, for example when the action needs no existing crop.
        /// </summary>
        public Crop? CropToEdit;

        public CropFormPageViewModelAttributes(
            PageDataType pageDataType,
            CropFormPageAction action,
            Crop? cropToEdit = null
        ) : base(pageDataType)
        {
            Action = action;
            CropToEdit = cropToEdit;
        }
    }
}
