/*
 * None is 0, so an unset ManualConfirmPosition reads as None.
 */
namespace Velmezo.SD7.Parameters.Enums
{
    public enum ManualConfirmPosition
    {
        None = 0,

        Transport = 1,

        Field = 2,

        Pivot = 3,
    }
}
