using TormeVan.Common.Enums;

namespace TormeVan.Common.Extensions
{
    public static class SortMethodExtensions
    {
        /// <summary>
        /// Throws for values with no case, so a new SortMethod member needs a string here.
        /// </summary>
        public static string GetResourceString(this SortMethod sortMethod) => sortMethod switch
        {
            SortMethod.None => ResourceStrings.None,
            SortMethod.Name => ResourceStrings.SortName,
            SortMethod.Client => ResourceStrings.Clients,
            SortMethod.Farm => ResourceStrings.Farms,
            SortMethod.Field => ResourceStrings.Fields,
            SortMethod.Date => ResourceStrings.Date,
            SortMethod.Bin => ResourceStrings.Bins,
            SortMethod.Truck => ResourceStrings.Trucks,
            SortMethod.Incoming => ResourceStrings.Incoming,
            SortMethod.Outgoing => ResourceStrings.Outgoing,
            SortMethod.LastModifiedDate => ResourceStrings.LastModifiedDateTime,
            SortMethod.NameAscending => ResourceStrings.SortName,
            SortMethod.LastModifiedDateDescending => ResourceStrings.LastModifiedDateTime,
            SortMethod.FieldAscending => ResourceStrings.SortFieldAscending,
            SortMethod.WeightAscending => ResourceStrings.SortWeightAscending,
            SortMethod.WeightDescending => ResourceStrings.SortWeightDescending,
            SortMethod.PercentFullAscending => ResourceStrings.SortPercentFullAscending,
            SortMethod.PercentFullDescending => ResourceStrings.SortPercentFullDescending,
            SortMethod.ProductAscending => ResourceStrings.SortProductAscending,
            SortMethod.CarrierNameAscending => ResourceStrings.SortCarrierNameAscending,
            _ => throw new ArgumentOutOfRangeException($"Failed to get {nameof(SortMethod)} resource string for value {sortMethod}")
        };
    }
}
