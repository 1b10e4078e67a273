/*
 * Minor-level fault for the pitch increase output, the twin of PitchDecreaseOutputFault; message,
 * header and detail are read from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class PitchIncreaseOutputFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultPitchIncreaseOutputMessage!;

    public override string Header => ResourceStrings.FaultPitchIncreaseOutputHeader!;

    public override string Detail => ResourceStrings.FaultPitchIncreaseOutputDetail!;
}
