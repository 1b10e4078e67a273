/*
 * Minor-level fault for the left wing sensor, at the same level as RightWingSensorFault; its
 * message, header and detail come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;

public class LeftWingSensorFault : Fault
{
    public override Level Level => Level.Minor;
    public override string Message => ResourceStrings.FaultLeftWingSensorMessage!;

    public override string Header => ResourceStrings.FaultLeftWingSensorHeader!;

    public override string Detail => ResourceStrings.FaultLeftWingSensorDetail!;
}
