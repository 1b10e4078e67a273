/*
 * Minor-level fault for the down-pressure output, one level below the Critical manual-mode
 * variant; its texts come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class DownPressureOutputFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultDownPressureOutputMessage!;
    public override string Header => ResourceStrings.FaultDownPressureOutputHeader!;
    public override string Detail => ResourceStrings.FaultDownPressureOutputDetail!;
}
