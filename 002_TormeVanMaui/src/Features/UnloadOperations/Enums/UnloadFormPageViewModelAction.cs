/*
 * Add or edit mode, with explicit values 0 and 1.
 */
namespace TormeVan.Maui.Features.UnloadOperations.Enums;

public enum UnloadFormPageViewModelAction
{
	Add = 0,
	Edit = 1
}
