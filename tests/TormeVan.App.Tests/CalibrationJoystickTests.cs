using System.Text.RegularExpressions;
using TormeVan.Common.Enums;
using TormeVan.Parameters.JoystickControl;
using TormeVan.Parameters.MachineStatus;

namespace TormeVan.App.Tests;

/// <summary>The calibration pages from CalibrationPage's menu, and the joystick.</summary>
[Collection("phone")]
public sealed class CalibrationJoystickTests : AppTestBase
{
    string Show(string id) => Controller.Execute("show " + id);

    /// <summary>The number of the n-th element whose line holds this text (menu rows start with an icon).</summary>
    int Number(string text, int n = 1)
    {
        var matches = Regex.Matches(_phone.Show(), $@"\[(\d+)\] [^\n]*{Regex.Escape(text)}");
        Assert.True(matches.Count >= n, $"no {text} on the screen:\n{_phone.Show()}");
        return int.Parse(matches[n - 1].Groups[1].Value);
    }

    void OpenCalibration(string row)
    {
        WaitForMaster();
        _phone.Run("open " + Regex.Match(_phone.Run("flyout"), @"\[(\d+)\] Calibration").Groups[1].Value);
        _phone.Run($"tap {Number(row)}");
    }

    [Fact]
    public void WeightCalibration_KnownAndCartWeightsReachController_BadWeightRefused()
    {
        Controller.Execute("set MERLIN_WEIGHT@32 0x0101");
        Start();
        OpenCalibration("Weight Calibration");
        _phone.Run($"tap {Number("Button: Certified scale weight")}");
        Assert.Contains("Alert: Certified scale weight invalid", _phone.Run("answer abc"));
        _phone.Run("answer Ok");
        _phone.Run($"tap {Number("Button: Certified scale weight")}");
        _phone.Run("answer 10000");
        _phone.Run($"tap {Number("Button: Grain cart weight")}");
        _phone.Run("answer 9500");
        WaitForScreen("Label: Grain cart weight: 9500");
        _phone.Run($"tap {Number("Button: Calibrate")}");
        // Certified and uncertified weights in grams at bytes 20 and 24 of the Merlin control block.
        WaitFor(() => Show("MERLIN_CONTROL").Contains("8096980060F59000"));
        // The controller's factor comes back through the same block.
        Controller.Execute("set MERLIN_CONTROL@28 1052631579");
        _phone.Run("back");
        _phone.Run($"tap {Number("Weight Calibration")}");
        WaitForScreen("Label: Calibration factor: 1.05263");
    }

    /// <summary>Auto controls off (the controller reports its state), the fold sensor at 12.3 degrees.</summary>
    void OpenFoldSensorPage()
    {
        Controller.Execute("set AUTO_CONTROL_DISABLED_READ 1");
        Controller.Execute("set MACHINE_SENSOR_READING@4 123");
        Start();
        OpenCalibration("Angle Sensor Calibration");
        WaitForScreen("Fold Sensor | Not Calibrated | Voltage | 0.000 V | Absolute Angle | 12.3 °");
        _phone.Run($"tap {Number("Tap area (Grid)")}");
        WaitForScreen("FoldSensorCalibrationPage");
        _phone.Run($"tap {Number("Button: Set")}");
        Controller.Execute("set MACHINE_SENSOR_READING@4 876");
        WaitForScreen("Label: 87.6 °");
        _phone.Run($"tap {Number("Button: Set", 2)}");
    }

    [Fact]
    public void AngleSensor_MinMaxAndReverseReachController_ListenerReportsSuccess()
    {
        OpenFoldSensorPage();
        _phone.Run($"toggle {Number("Switch: off")}");
        WaitFor(() => Regex.IsMatch(Show("AUGER_FOLD_REVERSE_SETTING"), " = 1( |$)"));
        _phone.Run($"tap {Number("Button: Calibrate")}");
        WaitFor(() => _phone.Dialogs.Any(d => d.Title == "Success!"));
        // Min 12.3 and max 87.6 degrees in tenths.
        Assert.Contains("7B00", Show("MACHINE_CONTROL"));
        Assert.Contains("6C03", Show("MACHINE_CONTROL"));
    }

    [Fact]
    public void AngleSensor_RejectedCalibrationShowsTheControllersReason()
    {
        OpenFoldSensorPage();
        Controller.Execute("reject MACHINE_CONTROL 4");
        _phone.Run($"tap {Number("Button: Calibrate")}");
        WaitFor(() => _phone.Dialogs.Any(d => d.Title == "Invalid (Min/Max) Values"));
        Assert.DoesNotContain("7B00", Show("MACHINE_CONTROL"));
    }

    [Fact]
    public void Joystick_PanAndButtonPressReachController()
    {
        Controller.Execute("set MACHINE_STATUS@9 1");
        Controller.Execute("set READONLY_JOYSTICK_STATUSES@2 0x0101");
        var services = Start().Services;
        // The page enables its controls for a master app on a pro harness with the app joystick connected.
        WaitForMaster();
        WaitFor(() => services.GetRequiredService<IJoystickStatusesParameter>() is { AppJoystickConnected: true, JoystickError: true }
                      && services.GetRequiredService<IMachineStatusParameter>().HarnessLayout == HarnessLayout.ProHarness);
        _phone.Run("open 2");
        // The page enables the pad once its appearing has run.
        WaitForScreen("Tap area (AbsoluteLayout)\n");
        // Pad 360, knob 144: 108 is full scale, so 54 right and 81 up is 50, 75.
        _phone.Run($"pan {Element("Tap area (AbsoluteLayout)")} 54 -81");
        WaitFor(() => Show("JOYSTICK_CONTROL").StartsWith("1504: 0x324B"));
        _phone.Run($"release {Element("Tap area (AbsoluteLayout)")}");
        WaitFor(() => Show("JOYSTICK_CONTROL").StartsWith("1504: 0x0000"));
        _phone.Run($"press {Element("Label: Open") - 1}");
        // X, Y, then buttons A-F: C (gate open) held.
        WaitFor(() => Show("JOYSTICK_CONTROL").StartsWith("1504: 0x0000000001"));
    }
}
