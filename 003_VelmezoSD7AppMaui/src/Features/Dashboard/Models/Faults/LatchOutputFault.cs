/*
 * Minor-level fault for the latch output, while the manual-mode latch fault is Critical; its texts
 * are read from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class LatchOutputFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultLatchOutputMessage!;

    public override string Header => ResourceStrings.FaultLatchOutputHeader!;

    public override string Detail => ResourceStrings.FaultLatchOutputDetail!;
}
