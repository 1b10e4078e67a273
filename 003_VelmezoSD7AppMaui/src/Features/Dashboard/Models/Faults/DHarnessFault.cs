/*
 * Critical-level fault for the D harness, carrying message, header and detail texts that are
 * looked up in ResourceStrings on every read.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;

public class DHarnessFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultDHarnessMessage!;

    public override string Header => ResourceStrings.FaultDHarnessHeader!;

    public override string Detail => ResourceStrings.FaultDHarnessDetail!;
}
