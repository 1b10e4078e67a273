namespace TormeVan.Common.Enums
{
    /// <summary>
    /// Implicit values from zero; insert new entries at the end so stored values of existing
    /// entries keep their meaning.
    /// </summary>
    public enum MasterDataFile
    {
        MasterData,
        FarmInfo,
        Unloads,
        Transfers,
        ActiveInfo,
        PendingOperations,
        Uefs,
        Configs,
        CrcCheck,
        DebugLogs,
        UnloadLogs,
        WeightLogs,
        AugerLogs,
        DriveLogs,
        GenericLogs,

        LegacyUnloads,
        ResendUnloadsTxt
    }
}
