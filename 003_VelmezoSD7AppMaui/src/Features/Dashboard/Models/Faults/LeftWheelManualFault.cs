/*
 * Critical-level fault for left wheel manual mode; message, header and detail are each looked up
 * in ResourceStrings when they are read.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class LeftWheelManualFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultLeftWheelManualMessage!;

    public override string Header => ResourceStrings.FaultLeftWheelManualHeader!;

    public override string Detail => ResourceStrings.FaultLeftWheelManualDetail!;
}
