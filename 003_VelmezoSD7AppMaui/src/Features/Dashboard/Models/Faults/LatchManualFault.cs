/*
 * Critical-level fault for latch manual mode; LatchOutputFault is its Minor counterpart, and all
 * of its texts come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class LatchManualFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultLatchManualMessage!;

    public override string Header => ResourceStrings.FaultLatchManualHeader!;

    public override string Detail => ResourceStrings.FaultLatchManualDetail!;
}
