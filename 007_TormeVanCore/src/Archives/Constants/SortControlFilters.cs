/*
 * Fixed lists of sort methods, one list for each kind of archive view, with entries kept in the
 * order they are declared.
 */
using TormeVan.Common.Enums;

namespace TormeVan.Core.Archives.Constants;

public static class SortControlFilters
{
	public static IReadOnlyList<SortMethod> NameAndLastModifiedDateFilter = new List<SortMethod>()
		{SortMethod.NameAscending, SortMethod.LastModifiedDateDescending};

	public static IReadOnlyList<SortMethod> FieldWeightFilters = new List<SortMethod>()
		{SortMethod.FieldAscending, SortMethod.WeightDescending, SortMethod.WeightAscending};

	public static IReadOnlyList<SortMethod> UnloadsFilters = new List<SortMethod>()
	{
		SortMethod.FieldAscending, SortMethod.PercentFullDescending, SortMethod.PercentFullAscending,
		SortMethod.WeightAscending, SortMethod.LastModifiedDateDescending
	};

	public static IReadOnlyList<SortMethod> BinTransfersFilters = new List<SortMethod>()
	{
		SortMethod.FieldAscending, SortMethod.ProductAscending, SortMethod.CarrierNameAscending
	};
}
