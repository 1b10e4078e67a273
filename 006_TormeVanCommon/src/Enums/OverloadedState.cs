/*
 * Balance states stored as UInt16; UNKNOWN is 0 and the Overloaded names alias FRONT and BACK.
 */
using System;

namespace TormeVan.Common.Enums
{
    public enum OverloadedState : UInt16
    {
        UNKNOWN = 0,
        BALANCED,
        FRONT_OVERLOADED,
        BACK_OVERLOADED,
        OverloadedFront = FRONT_OVERLOADED,
        OverloadedBack = BACK_OVERLOADED
    }
}
