/*
 * Values are implicit, 0 to 4, so reordering the members changes their numbers.
 */
namespace Velmezo.SD7.Parameters.Enums
{
    public enum SteerState
    {
        Transport,

        Pivot,

        Field,

        AutoSteer,

        Manual,
    }
}
