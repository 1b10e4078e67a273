/*
 * Critical-level fault for the right wheel increase output, the twin of the decrease-output fault;
 * its message, header and detail are resolved from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class RightWheelIncreaseOutputFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultRightWheelIncreaseOutputMessage!;

    public override string Header => ResourceStrings.FaultRightWheelIncreaseOutputHeader!;

    public override string Detail => ResourceStrings.FaultRightWheelIncreaseOutputDetail!;
}
