/*
 * A packed layout with no padding. It holds two signed axis bytes, then error and connected flags
 * of one byte each, then six ButtonState fields. The width of each ButtonState field follows that
 * enum's underlying type, so the total size does too.
 */
using System.Runtime.InteropServices;
using TormeVan.Common.Enums;

namespace TormeVan.Parameters.JoystickControl;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct JoystickStatusesRawReadings
{
    public sbyte XAxis;
    public sbyte YAxis;
    public byte JoystickError;
    public byte AppJoystickConnected;
    public ButtonState ButtonAState;
    public ButtonState ButtonBState;
    public ButtonState ButtonCState;
    public ButtonState ButtonDState;
    public ButtonState ButtonEState;
    public ButtonState ButtonFState;
}
