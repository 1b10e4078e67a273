/*
 * Critical-level fault for a left wheel timeout, ranked like the pitch timeout but above the Minor
 * tine timeout; its texts come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class LeftWheelTimeoutFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultLeftWheelTimeoutMessage!;

    public override string Header => ResourceStrings.FaultLeftWheelTimeoutHeader!;

    public override string Detail => ResourceStrings.FaultLeftWheelTimeoutDetail!;
}
