/*
 * Bundles the page data type, form action, optional field being edited and parent id for a field
 * form page. All three values are set once in the constructor and are readonly afterwards.
 */
using TormeVan.Maui.Features.FieldOperations.Enums;
using TormeVan.Maui.Utils.ViewModelAttributes;
using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.FieldOperations.Models
{
    public class FieldFormPageViewModelAttributes : BaseViewModelAttributes
    {
        public readonly FieldOperationFormPageViewModelAction Action;
        public readonly Field? FieldToEdit;
        public readonly Guid ParentId;

        public FieldFormPageViewModelAttributes(PageDataType pageDataType, FieldOperationFormPageViewModelAction action, Guid parentId = default, Field? fieldToEdit = null) : base(pageDataType)
        {
            Action = action;
            FieldToEdit = fieldToEdit;
            // When a field to edit is supplied, its own ParentId wins over the parentId argument.
            // Without a field or an argument, ParentId stays Guid.Empty.
            ParentId = FieldToEdit?.ParentId ?? parentId;
        }
    }
}
