/*
 * Values are implicit: Open is 0 and the default, and Close is 1.
 */
namespace Velmezo.SD7.Parameters.Enums
{
    public enum LatchOutputCommand
    {
        Open,

        Close,
    }
}
