/*
 * Critical-level fault for the left wheel increase output, at the same level as the
 * decrease-output and right-wheel counterparts; its texts come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class LeftWheelIncreaseOutputFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultLeftWheelIncreaseOutputMessage!;

    public override string Header => ResourceStrings.FaultLeftWheelIncreaseOutputHeader!;

    public override string Detail => ResourceStrings.FaultLeftWheelIncreaseOutputDetail!;
}
