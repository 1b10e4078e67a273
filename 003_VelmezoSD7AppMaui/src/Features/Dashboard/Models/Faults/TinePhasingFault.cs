/*
 * Minor-level fault for tine phasing; message, header and detail are each looked up in
 * ResourceStrings on every access.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;

public class TinePhasingFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultTinePhasingMessage!;

    public override string Header => ResourceStrings.FaultTinePhasingHeader!;

    public override string Detail => ResourceStrings.FaultTinePhasingDetail!;
}
