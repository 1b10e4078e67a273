/*
 * Maps each sort choice to the localized label shown for it.
 */
using TormeVan.Common.Enums;

namespace TormeVan.Common.Extensions
{
    public static class SortMethodExtensions
    {
        /// <summary>
        /// Ascending and descending variants share one label, and both CarrierNameAscending and
        /// Truck show the Trucks text. Any value without an arm, including a newly added SortMethod
        /// member, throws ArgumentOutOfRangeException, so adding a member means adding an arm here.
        /// </summary>
        public static string GetResourceString(this SortMethod sortMethod) => sortMethod switch
        {
            SortMethod.None => ResourceStrings.None,
            SortMethod.Name or SortMethod.NameAscending => ResourceStrings.SortName,
            SortMethod.Client => ResourceStrings.Clients,
            SortMethod.Farm => ResourceStrings.Farms,
            SortMethod.Field => ResourceStrings.Fields,
            SortMethod.Date => ResourceStrings.Date,
            SortMethod.FieldAscending => ResourceStrings.Field,
            SortMethod.ProductAscending => ResourceStrings.Crop,
            SortMethod.CarrierNameAscending => ResourceStrings.Trucks,
            SortMethod.WeightAscending or SortMethod.WeightDescending => ResourceStrings.Weight,
            SortMethod.PercentFullAscending or SortMethod.PercentFullDescending => ResourceStrings.PercentFull,
            SortMethod.Bin => ResourceStrings.Bins,
            SortMethod.Truck => ResourceStrings.Trucks,
            SortMethod.Incoming => ResourceStrings.Incoming,
            SortMethod.Outgoing => ResourceStrings.Outgoing,
            SortMethod.LastModifiedDate or SortMethod.LastModifiedDateDescending => ResourceStrings.LastModifiedDateTime,
            _ => throw new ArgumentOutOfRangeException($"Failed to get {nameof(SortMethod)} resource string for value {sortMethod}")
        };
    }
}
