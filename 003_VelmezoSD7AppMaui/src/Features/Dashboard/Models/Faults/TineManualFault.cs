/*
 * Critical-level fault for tine manual mode, the only tine fault here that is not Minor; its texts
 * come from ResourceStrings.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class TineManualFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultTineManualMessage!;

    public override string Header => ResourceStrings.FaultTineManualHeader!;

    public override string Detail => ResourceStrings.FaultTineManualDetail!;
}
