/*
 * Fault object for the no-fault state: Level is Ok, header and message are both NoFault, and the
 * detail is empty.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;

public class NoFaults : Fault
{
    public override Level Level => Level.Ok;

    public override string Message => ResourceStrings.NoFault;
    public override string Header => ResourceStrings.NoFault;
    public override string Detail => string.Empty;
}
