/*
 * Kinds of manually controlled functions; None is 0, the default value.
 */
namespace Velmezo.SD7.App.Maui
{
    public enum ManualControlKind
    {
        None = 0,
        Tine,
        Pitch,
        LeftWheel,
        RightWheel,
        Latch,
        DownPressure
    }
}
