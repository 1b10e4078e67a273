/*
 * Polling container that drives the joystick from the app: sets button states, sets a signed x/y
 * pointer with each axis from -128 to 127, and resets the joystick.
 */
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.JoystickControl;

public interface IJoystickControlParameter : IPollingParameterContainer
{
    void UpdateJoystickButton(JoystickButton command, ButtonState parameterValue);
    void UpdateJoystickPointer(sbyte xPosition, sbyte yPosition);
    void ResetJoystick();
}
