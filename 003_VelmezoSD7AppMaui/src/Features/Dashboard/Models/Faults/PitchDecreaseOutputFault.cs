/*
 * Minor-level fault for the pitch decrease output, one step below the Critical pitch manual and
 * timeout faults; its texts come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class PitchDecreaseOutputFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultPitchDecreaseOutputMessage!;

    public override string Header => ResourceStrings.FaultPitchDecreaseOutputHeader!;

    public override string Detail => ResourceStrings.FaultPitchDecreaseOutputDetail!;
}
