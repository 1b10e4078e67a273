/*
 * Carries what a farm form page opens with: the page data type for the base class, the form
 * action, an optional farm to edit and the id of that farm's parent.
 */
using TormeVan.Maui.Features.FieldOperations.Enums;
using TormeVan.Farm.FarmObjects;
using TormeVan.Common.Enums;
using TormeVan.Maui.Utils.ViewModelAttributes;
namespace TormeVan.Maui.Features.TruckOperations.Models

{
    public class FarmFormPageViewModelAttributes : BaseViewModelAttributes
    {
        public readonly FieldOperationFormPageViewModelAction Action;

        public readonly TormeVan.Farm.FarmObjects.Farm? FarmToEdit;
        public readonly Guid ParentId;

        public FarmFormPageViewModelAttributes(PageDataType pageDataType,
                                                FieldOperationFormPageViewModelAction action,
                                                Guid parentId = default,
                                                TormeVan.Farm.FarmObjects.Farm? farmToEdit = null)
            : base(pageDataType)
        {
            Action = action;
            FarmToEdit = farmToEdit;
            // A farm being edited supplies the parent id, and the parentId argument is then
            // ignored; without a farm the argument is used, and omitting both leaves Guid.Empty.
            ParentId = FarmToEdit?.ParentId ?? parentId;
        }
    }
}
