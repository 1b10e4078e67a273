/*
 * Minor-level fault for saving presets while offline; unlike the other faults here, Header is
 * taken from the resource key ending in Title rather than Header.
 */
namespace Velmezo.SD7.App.Maui.Features.Dashboard.Models.Faults;


public class CannotSavePresetsWhenOfflineFault : Fault
{
    public override Level Level => Level.Minor;

    public override string Message => ResourceStrings.FaultCannotSavePresetsWhenOfflineMessage!;

    public override string Header => ResourceStrings.FaultCannotSavePresetsWhenOfflineTitle!;
    public override string Detail => ResourceStrings.FaultCannotSavePresetsWhenOfflineDetail!;
}
