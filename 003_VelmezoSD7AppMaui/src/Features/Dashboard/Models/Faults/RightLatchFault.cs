/*
 * Minor-level fault for the right latch, the counterpart of LeftLatchFault at the same level; its
 * texts come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;

public class RightLatchFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultRightLatchMessage!;

    public override string Header => ResourceStrings.FaultRightLatchHeader!;

    public override string Detail => ResourceStrings.FaultRightLatchDetail!;
}
