/*
 * Minor-level fault for calibration mode, so it ranks below the Critical faults; all three of its
 * texts come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class CalibrationModeFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultCalibrationModeMessage!;

    public override string Header => ResourceStrings.FaultCalibrationModeHeader!;

    public override string Detail => ResourceStrings.FaultCalibrationModeDetail!;
}
