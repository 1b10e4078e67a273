/*
 * Critical-level fault for the left wheel sensor, whereas the left wing sensor fault is only
 * Minor; its texts come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class LeftWheelSensorFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultLeftWheelSensorMessage!;

    public override string Header => ResourceStrings.FaultLeftWheelSensorHeader!;

    public override string Detail => ResourceStrings.FaultLeftWheelSensorDetail!;
}
