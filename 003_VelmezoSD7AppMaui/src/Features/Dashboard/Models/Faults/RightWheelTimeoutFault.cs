/*
 * Critical-level fault for a right wheel timeout, the same level as the left wheel timeout; its
 * texts are read from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class RightWheelTimeoutFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultRightWheelTimeoutMessage!;

    public override string Header => ResourceStrings.FaultRightWheelTimeoutHeader!;

    public override string Detail => ResourceStrings.FaultRightWheelTimeoutDetail!;
}
