/*
 * Minor-level fault for a running reset timer; Header repeats the message string, and Detail keeps
 * the base "Unknown Fault".
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;



public class ResetTimerRunningFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.TimerResetActiveFaultMessage!;

    public override string Header => ResourceStrings.TimerResetActiveFaultMessage!;
}
