using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls;

namespace TormeVan.Maui.Features.Diagnostics.Pages;

public partial class ParameterReadingDiagnosticsPage : BasePage
{
    /// <summary>
    /// Paths carry no Source, so they resolve against the page's BindingContext whenever it is set
    /// or replaced.
    /// </summary>
    private void ApplyParameterReadingBindings()
    {
        BindReading(this.MachineSensorReadingParameterWheelSpeedPPREntry, "MachineSensorReadingParameter.WheelSpeedPPR");
        BindReading(this.MachineSensorReadingParameterWheelRadiusEntry, "MachineSensorReadingParameter.WheelRadius");
        // The spinner entry shows the PTO shaft pulses per revolution.
        BindReading(this.MachineSensorReadingParameterSpinnerShaftPPREntry, "MachineSensorReadingParameter.PTOShaftPPR");
        BindReading(this.MerlinWeightParameterCartWeightEntry, "MerlinWeightParameter.CartWeight");
        BindReading(this.MerlinWeightParameterEmaWeightEntry, "MerlinWeightParameter.EmaWeight");
        // Edits here write to the saved property, not to the live weight reading, so the tare
        // value persists apart from the controller readings.
        BindEditable(this.MerlinWeightParameterZeroTarePointValueEntry, "VelmezoSavedProperties.ZeroTarePointValue");
        BindReading(this.MerlinWeightParameterAxleWeightEntry, "MerlinWeightParameter.AxleWeight");
        // Loadcell numbers map to positions by the entry they feed: 1 auger loadbin, 2 front
        // tower, 3 left axle, 4 right axle, 5 rear tower. Keep the error and reversed rows on the
        // same numbering.
        BindReading(this.MerlinWeightParameterAugerLoadbinEntry, "MerlinWeightParameter.Loadcell1Weight");
        BindReading(this.MerlinWeightParameterFrontTowerEntry, "MerlinWeightParameter.Loadcell2Weight");
        BindReading(this.MerlinWeightParameterLeftAxleEntry, "MerlinWeightParameter.Loadcell3Weight");
        BindReading(this.MerlinWeightParameterRightAxleEntry, "MerlinWeightParameter.Loadcell4Weight");
        BindReading(this.MerlinWeightParameterRearTowerEntry, "MerlinWeightParameter.Loadcell5Weight");
        BindReading(this.MerlinWeightParameterLastUnloadEntry, "MerlinWeightParameter.LastUnloadWeight");
        BindReading(this.MerlinWeightParameterLastUnloadTimeEntry, "MerlinWeightParameter.LastUnloadTime");
        BindReading(this.MerlinWeightParameterMerlin1OnlineEntry, "MerlinWeightParameter.Merlin1Online");
        BindReading(this.MerlinWeightParameterMerlin2OnlineEntry, "MerlinWeightParameter.Merlin2Online");
        // The reversed flags come from MachineStatusParameter, not MerlinWeightParameter, even
        // though the entries carry the MerlinWeight prefix.
        BindReading(this.MerlinWeightParameterLoadcell1ReversedEntry, "MachineStatusParameter.Loadcell1Reversed");
        BindReading(this.MerlinWeightParameterLoadcell2ReversedEntry, "MachineStatusParameter.Loadcell2Reversed");
        BindReading(this.MerlinWeightParameterLoadcell3ReversedEntry, "MachineStatusParameter.Loadcell3Reversed");
        BindReading(this.MerlinWeightParameterLoadcell4ReversedEntry, "MachineStatusParameter.Loadcell4Reversed");
        BindReading(this.MerlinWeightParameterLoadcell5ReversedEntry, "MachineStatusParameter.Loadcell5Reversed");
        BindReading(this.MerlinWeightParameterLoadBalanceEntry, "MerlinWeightParameter.LoadBalance");
        BindReading(this.MerlinWeightParameterOverloadedStateEntry, "MerlinWeightParameter.OverloadedState");
        BindReading(this.MerlinWeightParameterLoadcell1ErrorEntry, "MerlinWeightParameter.Loadcell1Error");
        BindReading(this.MerlinWeightParameterLoadcell2ErrorEntry, "MerlinWeightParameter.Loadcell2Error");
        BindReading(this.MerlinWeightParameterLoadcell3ErrorEntry, "MerlinWeightParameter.Loadcell3Error");
        BindReading(this.MerlinWeightParameterLoadcell4ErrorEntry, "MerlinWeightParameter.Loadcell4Error");
        BindReading(this.MerlinWeightParameterLoadcell5ErrorEntry, "MerlinWeightParameter.Loadcell5Error");
        BindEditable(this.CurrentFieldCropInfoParameterCartGuidEntry, "CurrentFieldCropParameter.CartGuid");
        // The path runs through ActiveDataContainer. While that is null, the entry shows no id and
        // edits have nowhere to go.
        BindEditable(this.CurrentFieldCropInfoParameterDataContainerGuidEntry, "CurrentFieldCropParameter.ActiveDataContainer.Id");
    }

    /// <summary>
    /// One-way, so typing in the entry never changes the reading it shows.
    /// </summary>
    private static void BindReading(Entry entry, string path)
    {
        entry.SetBinding(Entry.TextProperty, new Binding(path, BindingMode.OneWay));
    }

    /// <summary>
    /// Two-way, so entry text is written back to the source property on each change.
    /// </summary>
    private static void BindEditable(Entry entry, string path)
    {
        entry.SetBinding(Entry.TextProperty, new Binding(path, BindingMode.TwoWay));
    }
}
