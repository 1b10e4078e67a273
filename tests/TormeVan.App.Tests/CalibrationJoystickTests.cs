using System.Text.RegularExpressions;
using TormeVan.Core.ModeManager;
using TormeVan.Parameters.JoystickControl;

namespace TormeVan.App.Tests;

/// <summary>The calibration pages from CalibrationPage's menu, and the joystick.</summary>
[Collection("phone")]
public sealed class CalibrationJoystickTests : AppTestBase
{
    string Show(string id) => Controller.Execute("show " + id);

    [Fact]
    public void Joystick_PanAndButtonPressReachController()
    {
        Controller.Execute("set MACHINE_STATUS@9 1");
        Controller.Execute("set READONLY_JOYSTICK_STATUSES@2 0x0101");
        var services = Start().Services;
        // The page enables its controls for a master app on a pro harness with the app joystick connected.
        WaitFor(() => services.GetRequiredService<IOperationModeManager>().IsConnectedAsMaster
            && services.GetRequiredService<IJoystickStatusesParameter>().AppJoystickConnected);
        _phone.Run("open 2");
        WaitForScreen("Tap area (AbsoluteLayout)");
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
