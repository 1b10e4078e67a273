namespace TormeVan.Parameters.ControllerFileCrc
{
    /// <summary>
    /// Transfers is 0x03, the bitwise combination of FarmInfo and Unloads, so treat these as codes,
    /// not independent bits.
    /// </summary>
    public enum ControllerFileCrcParameterFlags
    {
        FarmInfo = 0x01,
        Unloads = 0x02,
        Transfers = 0x03,
        // Names the core's master data file IO uses.
        FileCrc = FarmInfo,
        UnloadFile = Unloads,
        TransfersFile = Transfers
    }
}
