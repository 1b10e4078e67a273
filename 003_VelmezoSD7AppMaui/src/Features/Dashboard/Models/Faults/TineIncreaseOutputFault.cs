/*
 * Minor-level fault for the tine increase output, the twin of TineDecreaseOutputFault; its three
 * texts are read from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class TineIncreaseOutputFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultTineIncreaseOutputMessage!;

    public override string Header => ResourceStrings.FaultTineIncreaseOutputHeader!;

    public override string Detail => ResourceStrings.FaultTineIncreaseOutputDetail!;
}
