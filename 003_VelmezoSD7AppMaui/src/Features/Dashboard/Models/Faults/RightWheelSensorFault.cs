/*
 * Critical-level fault for the right wheel sensor, above the Minor right wing sensor fault; its
 * texts come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class RightWheelSensorFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultRightWheelSensorMessage!;

    public override string Header => ResourceStrings.FaultRightWheelSensorHeader!;

    public override string Detail => ResourceStrings.FaultRightWheelSensorDetail!;
}
