/*
 * Two selection modes; implicit numbering makes SelectTruck 0, the other 1.
 */
namespace TormeVan.Maui.Features.TruckOperations.Enums;
public enum SelectTruckPageViewModelAction
{
	SelectTruck,
	SelectTruckAndTruckload
}
