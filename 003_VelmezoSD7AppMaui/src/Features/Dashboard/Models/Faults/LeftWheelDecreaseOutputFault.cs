/*
 * Critical-level fault for the left wheel decrease output; the wheel output faults are Critical,
 * while the pitch and tine output faults are only Minor.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class LeftWheelDecreaseOutputFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultLeftWheelDecreaseOutputMessage!;


    public override string Header => ResourceStrings.FaultLeftWheelDecreaseOutputHeader!;

    public override string Detail => ResourceStrings.FaultLeftWheelDecreaseOutputDetail!;
}
