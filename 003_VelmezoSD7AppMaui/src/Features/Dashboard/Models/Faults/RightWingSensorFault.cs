/*
 * Minor-level fault for the right wing sensor, below the Critical wheel sensor faults; message,
 * header and detail come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class RightWingSensorFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultRightWingSensorMessage!;

    public override string Header => ResourceStrings.FaultRightWingSensorHeader!;

    public override string Detail => ResourceStrings.FaultRightWingSensorDetail!;
}
