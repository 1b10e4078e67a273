/*
 * Bit flags for configuration blocks whose CRC was updated; each block owns one power-of-two bit,
 * so ConfigHours | ConfigCart is 17.
 */
using System;

namespace TormeVan.Common.Enums
{
    [Flags]
    public enum UpdatedBlockCrc
    {
        None                = 0,
        ConfigHours         = 1,
        ConfigParameters    = 2,
        ConfigActive        = 4,
        ConfigZeroes        = 8,
        ConfigCart          = 16,

        // The names the EEPROM CRC container uses.
        Hours = ConfigHours,
        Parameters = ConfigParameters,
        Active = ConfigActive,
        Zeroes = ConfigZeroes,
        Cart = ConfigCart,
    }
}
