using System;

namespace TormeVan.Common.Enums
{
    /// <summary>
    /// Powers of two so options combine, e.g. RESTART | EEPROM = 5.
    /// </summary>
    [Flags]
    public enum ResetFlags
    {
        NONE = 0,
        RESTART = 1,
        NAND = 2,
        EEPROM = 4,
        Reset = RESTART,
        ControlProcessorReset = RESTART,
        // The controller's configuration is kept in its EEPROM.
        ConfigOnly = EEPROM
    };
}
