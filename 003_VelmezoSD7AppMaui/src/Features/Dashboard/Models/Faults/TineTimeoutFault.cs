/*
 * Minor-level fault for a tine timeout, unlike the pitch and wheel timeouts, which are Critical;
 * its texts come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class TineTimeoutFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultTineTimeoutMessage!;

    public override string Header => ResourceStrings.FaultTineTimeoutHeader!;

    public override string Detail => ResourceStrings.FaultTineTimeoutDetail!;
}
