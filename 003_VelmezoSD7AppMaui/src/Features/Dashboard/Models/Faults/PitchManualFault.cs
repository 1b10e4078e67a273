/*
 * Critical-level fault for pitch manual mode, above the Minor pitch output and sensor faults; its
 * texts come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class PitchManualFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultPitchManualMessage!;

    public override string Header => ResourceStrings.FaultPitchManualHeader!;

    public override string Detail => ResourceStrings.FaultPitchManualDetail!;
}
