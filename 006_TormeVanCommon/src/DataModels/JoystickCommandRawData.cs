/*
 * Fixed byte layout of a joystick command. With Pack = 1 and a byte-sized ButtonState, two signed
 * axis bytes plus six button bytes make exactly 8 bytes, with no padding.
 */
using System.Runtime.InteropServices;
using TormeVan.Common.Enums;

namespace TormeVan.Common.DataModels
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct JoystickCommandRawData
    {
        public sbyte XAxis;
        public sbyte YAxis;
        public ButtonState ButtonAState;
        public ButtonState ButtonBState;
        public ButtonState ButtonCState;
        public ButtonState ButtonDState;
        public ButtonState ButtonEState;
        public ButtonState ButtonFState;
    }
}
