/*
 * Critical-level fault for a pitch timeout; message, header and detail come from the matching
 * ResourceStrings entries on each read.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class PitchTimeoutFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultPitchTimeoutMessage!;

    public override string Header => ResourceStrings.FaultPitchTimeoutHeader!;

    public override string Detail => ResourceStrings.FaultPitchTimeoutDetail!;
}
