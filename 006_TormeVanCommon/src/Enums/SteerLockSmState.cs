/*
 * Byte-sized steer-lock state machine states, with Root at 0 and six states after it.
 */
namespace TormeVan.Common.Enums
{
    public enum SteerLockSmState : byte
    {
        Root = 0,
        AutoSteeringLogic,
        AutoLockSteeringForReverse,
        AutoFloatSteering,
        AutoLockSteeringForHighSpeed,
        ManualSteering,
        LockSteering
    }
}
