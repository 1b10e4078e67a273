/*
 * Three archive tab choices, numbered explicitly so reordering keeps each value.
 */
namespace TormeVan.Maui.Features.Archive.Enums;

public enum WeightsArchiveTabEnum
{
	Fields = 0,
	Trucks = 1,
	Bins = 2
}
