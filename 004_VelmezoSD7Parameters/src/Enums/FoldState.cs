/*
 * Unknown is -1, so default(FoldState) is Field (0), not Unknown.
 */
namespace Velmezo.SD7.Parameters.Enums
{
    public enum FoldState
    {
        Unknown = -1,
        Field = 0,
        Transport = 1,
        Transition = 2,
    }
}
