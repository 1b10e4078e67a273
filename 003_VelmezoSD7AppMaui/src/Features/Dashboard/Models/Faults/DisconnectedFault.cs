/*
 * Critical-level fault for a disconnection; its header, message and detail are pulled fresh from
 * ResourceStrings on every read.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class DisconnectedFault : Fault
{
    public override Level Level => Level.Critical;

    public override string Message => ResourceStrings.FaultDisconnectedMessage!;

    public override string Header => ResourceStrings.FaultDisconnectedHeader!;

    public override string Detail => ResourceStrings.FaultDisconnectedDetail!;
}
