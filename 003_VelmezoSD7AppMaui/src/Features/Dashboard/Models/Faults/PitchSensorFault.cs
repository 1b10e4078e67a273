/*
 * Minor-level fault for the pitch sensor; its three texts are read from ResourceStrings every time
 * a property is accessed.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class PitchSensorFault : Fault
{
    public override Level Level => Level.Minor;
    public override string Message => ResourceStrings.FaultPitchSensorMessage!;
    public override string Header => ResourceStrings.FaultPitchSensorHeader!;
    public override string Detail => ResourceStrings.FaultPitchSensorDetail!;
}
