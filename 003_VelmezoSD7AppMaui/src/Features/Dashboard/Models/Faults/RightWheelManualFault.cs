/*
 * Critical-level fault for right wheel manual mode, mirroring LeftWheelManualFault; each text is
 * looked up in ResourceStrings when it is read.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class RightWheelManualFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultRightWheelManualMessage!;

    public override string Header => ResourceStrings.FaultRightWheelManualHeader!;

    public override string Detail => ResourceStrings.FaultRightWheelManualDetail!;
}
