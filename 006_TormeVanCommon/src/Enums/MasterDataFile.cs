/*
 * Names the data, log and archive files kept for master data. The first twenty members take values
 * 0 to 19 in order, and every name in the last block is an alias of one of them.
 */
namespace TormeVan.Common.Enums
{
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

        /// <summary>
        /// LegacyUnloads is 15, so UnloadList, LegacyUnloadBackup and UnloadRecord below all equal
        /// 15 and compare equal to each other.
        /// </summary>
        LegacyUnloads,
        ResendUnloadsTxt,

        // The archive's files (season header and data).
        Archive,
        Header,
        Trailer,

        // Names the core's callers use for the files above.
        Unload = Unloads,
        /// <summary>
        /// Aliases share their target's value, so ToString on such a value may return any of its
        /// names, and a switch can hold a case for only one of them.
        /// </summary>
        SplitUnloadList = Unloads,
        UnloadList = LegacyUnloads,
        LegacyUnloadBackup = LegacyUnloads,
        UnloadRecord = LegacyUnloads,
        BinTransfers = Transfers,
        ActiveFarmObjects = ActiveInfo,
        ActiveFarmObjectsV3 = ActiveInfo,
        uef = Uefs,
        Config = Configs,
        UseCrc = CrcCheck,
        DebugLog = DebugLogs,
        UnloadLog = UnloadLogs,
        WeightLog = WeightLogs,
        AugerLog = AugerLogs,
        DriveLog = DriveLogs,
        GenericLog = GenericLogs,
        ResendUnloads = ResendUnloadsTxt
    }
}
