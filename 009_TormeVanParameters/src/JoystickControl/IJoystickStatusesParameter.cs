/*
 * The read side of the joystick. It exposes error and connection flags, the two axes as doubles
 * and the states of buttons A to F, while the raw readings carry the axes as sbyte and the flags
 * as bytes.
 */
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.JoystickControl;

public interface IJoystickStatusesParameter : IPollingParameterContainer
{
    bool JoystickError { get; }
    bool AppJoystickConnected { get; }
    double XAxis { get; }
    double YAxis { get; }
    ButtonState ButtonAState { get; }
    ButtonState ButtonBState { get; }
    ButtonState ButtonCState { get; }
    ButtonState ButtonDState { get; }
    ButtonState ButtonEState { get; }
    ButtonState ButtonFState { get; }
}
