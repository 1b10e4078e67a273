/*
 * Sort choices numbered 0 to 27 in declaration order. Unlike the alias blocks in other enums, the
 * names from IdentifierAZ on are new values, not aliases.
 */
namespace TormeVan.Common.Enums
{
    public enum SortMethod
    {
        None,
        Date,
        Incoming,
        Outgoing,
        Client,
        Field,
        Farm,
        Name,
        Bin,
        Truck,
        LastModifiedDate,
        // The sorts the core's sort and filter services name.
        IdentifierAZ,
        /// <summary>
        /// ModifiedNewest is 12, and LastModifiedDateDescending (27) is distinct from
        /// LastModifiedDate (10).
        /// </summary>
        ModifiedNewest,
        ClientAZ,
        FarmAZ,
        BinTransferTime,
        BinTransferSource,
        BinTransferDestination,
        Time,
        NameAscending,
        FieldAscending,
        ProductAscending,
        CarrierNameAscending,
        WeightAscending,
        WeightDescending,
        PercentFullAscending,
        PercentFullDescending,
        LastModifiedDateDescending
    };
}
