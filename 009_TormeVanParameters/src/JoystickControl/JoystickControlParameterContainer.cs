/*
 * Builds joystick commands for the controller from a single JoystickCommandRawData struct that is
 * kept as running state. Each public method changes some fields of that struct and serializes the
 * whole struct. It then passes the bytes to the JoystickControlParameter through SetValue and
 * calls FireParameterReadyToSendEvent for that parameter. As a result, every command carries the
 * current axes and all button states together. The container is registered with polling priority
 * None and RequestUpdate set to false.
 */
using Common.Tools;
using TormeVan.Common;
using TormeVan.Common.DataModels;
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;
using RenviRio.Communication;

namespace TormeVan.Parameters.JoystickControl
{
    public class JoystickControlParameterContainer: ParameterContainer, IJoystickControlParameter
    {
        private JoystickControlParameter _joystickControlParameter;
        /// <summary>
        /// A struct field, so every member starts at its default value and the fields are changed
        /// in place rather than replaced.
        /// </summary>
        private JoystickCommandRawData _joystickCommandRawData;

        public JoystickControlParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, JoystickControlParameter joystickControlParameter): base(device, deviceConnection, PollingPriority.None)
        {
            _joystickControlParameter = joystickControlParameter;
            this.Parameters.Add(_joystickControlParameter);
            this.RequestUpdate = false;
            this.ContainerType = ContainerId.JoystickControl;
        }

        public void ResetJoystick()
        {
            // Centres both axes and releases all six buttons before sending, so one command clears
            // all held state.
            _joystickCommandRawData.XAxis = _joystickCommandRawData.YAxis = 0;
            _joystickCommandRawData.ButtonAState = _joystickCommandRawData.ButtonBState = _joystickCommandRawData.ButtonCState = _joystickCommandRawData.ButtonDState = _joystickCommandRawData.ButtonEState = _joystickCommandRawData.ButtonFState = ButtonState.Released;
            _joystickControlParameter.SetValue(ByteStructConvert.StructureToByteArray(_joystickCommandRawData));
            FireParameterReadyToSendEvent(_joystickControlParameter);
        }

        /// <summary>
        /// Only the named button's state changes. The axes and the other buttons keep their last
        /// values in the command that is sent.
        /// </summary>
        public void UpdateJoystickButton(JoystickButton button, ButtonState state)
        {
            switch (button)
            {
                case JoystickButton.ButtonA:
                    _joystickCommandRawData.ButtonAState = state;
                    break;
                case JoystickButton.ButtonB:
                    _joystickCommandRawData.ButtonBState = state;
                    break;
                case JoystickButton.ButtonC:
                    _joystickCommandRawData.ButtonCState = state;
                    break;
                case JoystickButton.ButtonD:
                    _joystickCommandRawData.ButtonDState = state;
                    break;
                case JoystickButton.ButtonE:
                    _joystickCommandRawData.ButtonEState = state;
                    break;
                case JoystickButton.ButtonF:
                    _joystickCommandRawData.ButtonFState = state;
                    break;
                default:
                    // An unrecognised button returns without serializing or sending anything.
                    return;
            }
            _joystickControlParameter.SetValue(ByteStructConvert.StructureToByteArray(_joystickCommandRawData));
            FireParameterReadyToSendEvent(_joystickControlParameter);
        }

        /// <summary>
        /// Both axes are set together, and sbyte limits each one to the range -128 to 127.
        /// </summary>
        public void UpdateJoystickPointer(sbyte xPosition, sbyte yPosition)
        {
            _joystickCommandRawData.XAxis = xPosition;
            _joystickCommandRawData.YAxis = yPosition;
            _joystickControlParameter.SetValue(ByteStructConvert.StructureToByteArray(_joystickCommandRawData));
            FireParameterReadyToSendEvent(_joystickControlParameter);
        }
    }
}
