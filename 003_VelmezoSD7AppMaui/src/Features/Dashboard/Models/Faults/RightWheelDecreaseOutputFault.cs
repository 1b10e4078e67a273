/*
 * Critical-level fault for the right wheel decrease output, at the same level as the left-wheel
 * output faults; its texts are read from ResourceStrings on each access.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class RightWheelDecreaseOutputFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultRightWheelDecreaseOutputMessage!;

    public override string Header => ResourceStrings.FaultRightWheelDecreaseOutputHeader!;

    public override string Detail => ResourceStrings.FaultRightWheelDecreaseOutputDetail!;
}
