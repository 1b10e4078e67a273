namespace RenviRio.Protocol
{
    /// <summary>
    /// The kind of a packet, second byte of every frame. A request and its result differ by one.
    /// </summary>
    public enum PacketType : byte
    {
        DeviceInfo = 0x01,
        DeviceInfoResult = 0x02,
        ParamRd = 0x10,
        ParamRdResult = 0x11,
        SetParam = 0x12,
        SetParamResult = 0x13,
        ParamExtRd = 0x14,
        ParamExtRdResult = 0x15,

        // The controller's file system (RenviRio.FileOperations).
        FileList = 0x20,
        FileListResult = 0x21,
        FileRead = 0x22,
        FileReadResult = 0x23,
        FileWrite = 0x24,
        FileWriteResult = 0x25,
        FileDelete = 0x26,
        FileDeleteResult = 0x27,

        // Firmware reprogramming (RenviRio.Reprogramming), in the order a run sends them.
        ReprogramStart = 0x30,
        ReprogramStartResult = 0x31,
        ReprogramErase = 0x32,
        ReprogramEraseResult = 0x33,
        ReprogramData = 0x34,
        ReprogramDataResult = 0x35,
        ReprogramFinalize = 0x36,
        ReprogramFinalizeResult = 0x37,
    }

    /// <summary>
    /// The parameter result kinds under their longer names; the values are those of PacketType.
    /// </summary>
    public enum PfeCommPacketType : byte
    {
        ReadParameterResult = PacketType.ParamRdResult,
        SetParameterResult = PacketType.SetParamResult,
        ParameterExtendedReadResult = PacketType.ParamExtRdResult,
    }

    /// <summary>
    /// Result of one parameter in a read or set result; the controller may send other codes, which
    /// callers treat as undefined.
    /// </summary>
    public enum ParameterResultCode : byte
    {
        Success = 0,
        Other = 1,
    }
}
