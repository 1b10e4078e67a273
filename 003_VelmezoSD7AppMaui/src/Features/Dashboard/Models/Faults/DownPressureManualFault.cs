/*
 * Critical-level fault for down-pressure manual mode, whereas DownPressureOutputFault covers the
 * output side at the lower Minor level.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class DownPressureManualFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultDownPressureManualMessage!;

    public override string Header => ResourceStrings.FaultDownPressureManualHeader!;

    public override string Detail => ResourceStrings.FaultDownPressureManualDetail!;
}
