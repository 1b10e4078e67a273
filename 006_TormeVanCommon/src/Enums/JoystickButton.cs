namespace TormeVan.Common.Enums
{
    /// <summary>
    /// NOTE: Careful assigning specific values to any of these fields
    ///   The order of the enum definitions is important, since it is used as the array
    ///   index for the ButtonInfo structure in JoystickController.cs.
    /// </summary>
    public enum JoystickButton : byte
    {
        /// <summary>
        /// Values run 0 to 5 in declaration order; a new button belongs at the end so existing
        /// indexes stay unchanged.
        /// </summary>
        ButtonAState,
        ButtonBState,
        ButtonCState,
        ButtonDState,
        ButtonEState,
        ButtonFState,

        // The names the joystick container and pages use.
        ButtonA = ButtonAState,
        ButtonB = ButtonBState,
        ButtonC = ButtonCState,
        ButtonD = ButtonDState,
        ButtonE = ButtonEState,
        ButtonF = ButtonFState,
    };
}
