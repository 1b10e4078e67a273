/*
 * Minor-level fault for the tine sensor, below the Critical wheel sensor faults; its texts are
 * read from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class TineSensorFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultTineSensorMessage!;

    public override string Header => ResourceStrings.FaultTineSensorHeader!;

    public override string Detail => ResourceStrings.FaultTineSensorDetail!;
}
