/*
 * None is 0 and the default, so a zeroed value reports no error.
 */
namespace Velmezo.SD7.Parameters.Enums
{
    public enum OutputError
    {
        None = 0,

        Open = 1,

        Short = 2,
    }
}
