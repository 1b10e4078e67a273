/*
 * Add or edit mode, with explicit values 0 and 1.
 */
namespace TormeVan.Maui.Features.TruckOperations.Enums;
public enum TruckFormPageViewModelAction
{
	Add = 0,
	Edit = 1
}
