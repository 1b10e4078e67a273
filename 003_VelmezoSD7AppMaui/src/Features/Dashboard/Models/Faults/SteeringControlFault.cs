/*
 * Critical-level fault for steering control; header, message and detail are resolved from
 * ResourceStrings whenever they are read.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;

public class SteeringControlFault : Fault
{
    public override Level Level => Level.Critical;
    public override string Message => ResourceStrings.FaultSteeringControlMessage!;

    public override string Header => ResourceStrings.FaultSteeringControlHeader!;
    public override string Detail => ResourceStrings.FaultSteeringControlDetail!;
}
