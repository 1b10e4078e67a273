/*
 * Two grouping choices, unload or truckload, explicitly numbered 0 and 1.
 */
namespace TormeVan.Maui.Features.UnloadOperations.Enums;

public enum UnloadOperationGrouping
{
	Unload = 0,
	Truckload = 1
}
