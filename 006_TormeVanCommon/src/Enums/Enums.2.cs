namespace TormeVan.Common.Enums
{
    public enum SortMethod
    {
        None, Name,
        Client, Farm, Field,
        Date,
        Bin, Truck,
        Incoming, Outgoing,
        LastModifiedDate
    }
    public enum FieldsTabSelection
    {
        Clients, Farms, Fields
    }
    public enum FilterType
    {
        Weights, Unloads
    }
    /// <summary>
    /// Values are plain numbers stored as uint; None is zero.
    /// </summary>
    public enum EndUnloadRate : uint
    {
        None = 0,
        Slow = 1000,
        Moderate = 3000,
        Fast = 5000,
        Aggressive = 10000,
    }

    public enum VolumeUnit
    {
        /// <summary>
        /// Order matters: bu is the default zero value and the converters' fallback.
        /// </summary>
        bu, m3
    }

    public enum AreaUnit
    {
        ac, ha
    }
    public enum BinTransferFilterMode
    {
        All, Incoming, Outgoing
    }

    public enum DensityUnit
    {
        PoundsPerBushel, KgPerBushel, PoundsPerCubicMeter, KgPerCubicMeter
    }

    public enum ProductFilterStrength
    {
        None, Light, Moderate, Heavy, Leaden
    }

    public enum DisplayType : int
    {
        Agritronix = 0,
        CyteNia
    }

    public enum DirectoryType : int
    {
        All = 0,
        AppLogs,
        Controller,
        MasterData,
        Archive,
        ArchiveTemp,
    }
}
