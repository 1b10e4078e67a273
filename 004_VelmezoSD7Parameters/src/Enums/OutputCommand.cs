/*
 * Hold (0) is the default. The values skip from Phase (4) to Transport (20), so casts from 5 to 19
 * give unnamed values.
 */
namespace Velmezo.SD7.Parameters.Enums
{
    public enum OutputCommand
    {
        Hold = 0,

        Increase = 1,

        Decrease = 2,

        Conflict = 3,

        Phase = 4,

        Transport = 20,

        Field = 21,

        Pivot = 22,
    }
}
