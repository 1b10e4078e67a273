/*
 * Critical-level fault for the B harness; every text property is read from ResourceStrings on each
 * access and never cached.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;



public class BHarnessFault : Fault
{
    public override Level Level => Level.Critical;

    /// <summary>
    /// The ! only suppresses the nullable warning, so a null resource lookup still returns null.
    /// </summary>
    public override string Message => ResourceStrings.FaultBHarnessMessage!;

    public override string Header => ResourceStrings.FaultBHarnessHeader!;

    public override string Detail => ResourceStrings.FaultBHarnessDetail!;
}
