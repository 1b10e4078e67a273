/*
 * Values are implicit, 0 to 6, so Waiting is the default and reordering renumbers them.
 */
namespace Velmezo.SD7.Parameters.Enums
{
    public enum TransitionStatus
    {
        Waiting,

        InProgress,

        Pause,

        Success,

        Failure,

        ManualControl,

        ManualConfirmed,
    }
}
