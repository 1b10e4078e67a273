/*
 * Three down-pressure commands; default(DownPressureOutputCommand) is Lift, which is 0.
 */
namespace Velmezo.SD7.Parameters.Enums
{
    public enum DownPressureOutputCommand
    {
        Lift = 0,

        Field = 1,

        Manual = 2,
    }
}
