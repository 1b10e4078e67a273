/*
 * Bit flags for where a weight applies; ALL adds the three distinct bits to 7.
 */
using System;

namespace TormeVan.Common.Enums
{
    [Flags]
    public enum WeightApplicationFlag
    {
        NONE    = 0,
        TRUCK    = (1 << 0),
        BIN   = (1 << 1),
        FIELD  = (1 << 2),

        ALL    = TRUCK + BIN + FIELD
    };
}
