namespace TormeVan.Common.Enums
{
    /// <summary>
    /// None is 0 and is the default value.
    /// </summary>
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
        LastModifiedDate
    };
}
