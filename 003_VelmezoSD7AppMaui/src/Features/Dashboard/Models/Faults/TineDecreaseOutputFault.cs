/*
 * Minor-level fault for the tine decrease output, at the same level as the pitch output faults;
 * its texts come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class TineDecreaseOutputFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultTineDecreaseOutputMessage!;

    public override string Header => ResourceStrings.FaultTineDecreaseOutputHeader!;
    public override string Detail => ResourceStrings.FaultTineDecreaseOutputDetail!;
}
