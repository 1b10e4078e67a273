namespace RenviRio.Protocol
{
    /// <summary>
    /// The kind of a parameter's value. The parts name the same kind under several names; those
    /// names are aliases of one value, so a check or a switch on either name sees the same kind.
    /// On the wire every numeric kind is a little-endian integer (a Float is a scaled integer).
    /// </summary>
    public enum ParameterType
    {
        Undefined = 0,
        Uint8,
        Uint16,
        Uint32,
        Uint64,
        Sint8,
        Sint16,
        Sint32,
        Sint64,
        Uint8Array,
        Uint16Array,
        Uint32Array,
        Uint64Array,
        Sint8Array,
        Sint16Array,
        Sint32Array,
        Sint64Array,
        Enumeration8,
        Enumeration16,
        String,

        // Kinds of the TormeVan controller's parameters.
        TYPE_00,
        TYPE_01,
        TYPE_02,
        TYPE_05,
        TYPE_06,
        TYPE_11,
        TYPE_12,

        // Structured parameters, decoded by their own parameter classes.
        MachineStatusParameterType,
        MerlinWeight,
        MachineControlSetting,
        UnloadWeightChange,
        RawComputedData,
        ComplexParameter,
        Custom,
        DuplexStream,

        // Aliases.
        UInt8 = Uint8,
        U8 = Uint8,
        UI8 = Uint8,
        UI8_Ext = Uint8,
        Byte = Uint8,
        TType1 = Uint8,
        TType12 = Uint8,
        Pch = Uint8,
        PercentChar = Uint8,
        Bool = Enumeration8,
        Bit = Enumeration8,
        UInt16 = Uint16,
        TType9 = Uint16,
        UInt32 = Uint32,
        U32 = Uint32,
        TType5 = Uint32,
        Int8 = Sint8,
        Int16 = Sint16,
        I16 = Sint16,
        SquareRoot = Sint16,
        TType4 = Sint16,
        TType8 = Sint16,
        Integer = Sint32,
        Float = Sint32,
    }
}
