/*
 * Minor-level fault for the left latch, mirrored by RightLatchFault at the same level; its texts
 * come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;

public class LeftLatchFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultLeftLatchMessage!;

    public override string Header => ResourceStrings.FaultLeftLatchHeader!;

    public override string Detail => ResourceStrings.FaultLeftLatchDetail!;
}
