using System.Text.RegularExpressions;
using TormeVan.Core.DataModels.Faults;

namespace TormeVan.App.Tests;

/// <summary>The app's start: terms, the dashboard's weight and zero, the faults control.</summary>
[Collection("phone")]
public sealed class AppTests : AppTestBase
{
    [Fact]
    public void Terms_HideTheMainFlyoutItemsUntilAccepted()
    {
        Start(acceptedTerms: false);
        Assert.DoesNotContain("Home", _phone.Run("flyout"));
        _phone.Run("open TermsAndConditionsPage");
        // The terms switch is found by its screen text and toggled by its host number, and the
        // image tap area is then tapped to reach the dashboard.
        var terms = Element("Switch: off");
        _phone.Run($"toggle {terms}");
        Tap("Tap area (Image)");
        WaitFor(() => Location() == "//DashboardPage");
        Assert.Contains("Home", _phone.Run("flyout"));
    }

    [Fact]
    public void Dashboard_ShowsTypedWeightInChosenUnit_AndZeroReachesController()
    {
        Start();
        // The shell's Loaded ran to its end (its last step keeps the screen on).
        WaitFor(() => _phone.OnUi(() => DeviceDisplay.Current.KeepScreenOn));
        Controller.Execute("set MERLIN_WEIGHT@0 12345678");
        // The controller value 12345678 is shown as 12,345.678 kg.
        WaitForScreen("Label: 12,345.678 kg");
        Tap("Button: Units");
        // After Units, the same weight shows in pounds with no decimals: 12,345.678 kg is about
        // 27,218 lb.
        WaitForScreen("Label: 27,218 lbs");
        Tap("Button: Zero");
        // The regex matches a shown value of exactly 1, followed by a space or the end of the
        // text.
        WaitFor(() => Regex.IsMatch(Controller.Execute("show MERLIN_CALIBRATE_ZERO"), " = 1( |$)"));
    }

    [Fact]
    public void Faults_ControllerFaultAppearsInFaultsControl()
    {
        var faults = Start().Services.GetRequiredService<IFaultCollectionProvider>();
        WaitFor(() => faults.ActiveFaults.OfType<FaultLoadCellMalfunction>().Any());
        WaitForScreen("Fault load cell malfunction header");
    }

}
