/*
 * Add or edit mode, pinned explicitly to 0 and 1.
 */
namespace TormeVan.Maui.Features.FieldOperations.Enums;

public enum FieldOperationFormPageViewModelAction
{
	Add = 0,
	Edit = 1
}
