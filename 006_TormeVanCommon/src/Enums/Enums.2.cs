namespace TormeVan.Common.Enums
{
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

    public enum AreaUnit
    {
        ac, ha
    }
    public enum BinTransferFilterMode
    {
        All, Incoming, Outgoing,

        // Other names the callers use for the same modes.
        ALL_TRANSFERS = All, GROWERS = Incoming, JACK_LEG = Outgoing
    }

    public enum DensityUnit
    {
        PoundsPerBushel, KgPerBushel, PoundsPerCubicMeter, KgPerCubicMeter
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
        Archives = Archive,
        Master = MasterData,
        // The app's root folder, which All resolves to.
        Root = All
    }
}
