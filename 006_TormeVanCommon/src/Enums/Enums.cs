namespace TormeVan.Common.Enums
{
    public enum AngleCalibrateResultCode
    {
        Success=0,
        Error,
        InvalidSensorId,
        InvalidStoredAngle,
        InvalidMinMax,
        InvalidMinMaxDifference,
        InvalidDataSize,
        /// <summary>
        /// No result read yet.
        /// </summary>
        Unknown = 255
    }

    public enum AngleSensor: ushort
    {
        Fold=0,
        Gate,
        Pivot,
        SpoutZ,

        // The names the machine control container uses.
        AugerFold = Fold,
        AugerGate = Gate,
        AugerPivot = Pivot,
        AugerSpoutZ = SpoutZ,
    }

    public enum ArchiveStatus
    {
        Open = 0,
        Archiving,
        Archived,

        // Other names the callers use: an archive is Closed while its files are being written
        // and Complete (Valid to read) once the active data has been cleared.
        Closed = Archiving,
        Complete = Archived,
        Valid = Archived,
    }

    public enum ButtonState: byte
    {
        Released=0,
        Pressed,
        DoublePress,
        Invalid,

        // Other names the joystick page uses for the same states: a double press latches.
        Idle = Released, ActiveMomentary = Pressed, ActiveLatching = DoublePress, Error = Invalid
    }

    public enum ConfidenceLevels: byte
    {
        NONE = 0,
        CONFIDENCE_MIN = 2,
        CONFIDENCE_VERY_LOW = 9,
        CONFIDENCE_LOW = 11,
        CONFIDENCE_MODERATE = 16,
        CONFIDENCE_HIGH = 25,
        CONFIDENCE_VERY_HIGH = 45,
        CONFIDENCE_MAX = 70,
    }

    public enum ConnectionType
    {
        Wifi = 0,
        USB
    }

    /// <summary>
    /// Bit flags; All sets every bit, including UseCrc.
    /// </summary>
    [Flags]
    public enum ControllerFileToPull
    {
        None = 0,
        FarmInfo = 0x0001,
        Uefs = 0x0002,
        Unloads = 0x0004,
        Transfers = 0x0008,
        ConfigHours = 0x0010,
        ConfigParameters = 0x0020,
        ConfigActive = 0x0040,
        ConfigZeroes = 0x0080,
        ConfigCart = 0x0100,
        /// <summary>
        /// UseCrc is an option bit rather than a file.
        /// </summary>
        UseCrc = 0x0200,
        All = 0x3ff
    }

    /// <summary>
    /// The push flags use their own bit values, so they must not be mixed with the pull flags.
    /// </summary>
    [Flags]
    public enum ControllerFileToPush
    {
        None = 0,
        FarmInfo = 0x01,
        Unloads = 0x02,
        Transfers = 0x04,
        UseCrc = 0x08,
        All = 0x0F
    }

    public enum ControllerRestoreState : byte
    {
        NONE = 0,
        TRANSFERRING,
        TRANSFERRED,
        RESTORING,

        // The names the restore page uses: restoring, and the restore files pushed.
        Restoring = RESTORING, Restored = TRANSFERRED
    }

    public enum ExcitationVoltage : byte
    {
        _3V = 0,
        _5V,
        _10V
    }
    public enum FarmInfoActionPermission
    {
        Denied = 0,
        Allow
    }

    public enum BinTransferType : int
    {
        Unknown = 0,
        In,
        Out,

        // Other names the callers use: grower transfers come into the bin, jack-leg transfers
        // go out of it.
        GROWER = In,
        JACK_LEG = Out,
    }

    /// <summary>
    /// Numbering is fixed; NUMBER_EEPROM_BLOCKS is a count, not a block.
    /// </summary>
    public enum EepromBlock : int
    {
        MACHINE_HOURS = 0,
        STORED_PARAMETERS_DATA = 1,
        ACTIVE_FIELD_CROP = 2,
        ZERO_WEIGHT_CALIB = 3,
        SYVOFEN_CART_PARAMETERS_DATA = 4,
        NUMBER_EEPROM_BLOCKS = 5,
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
