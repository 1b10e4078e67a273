/*
 * Describes the custom-type joystick status parameter and creates a JoystickStatusesParameter
 * bound to itself as the store instance. Validate(ControllerParameter) forwards only that type to
 * the typed overload and throws ArgumentException for any other type.
 */
using RenviRio.Protocol;

namespace TormeVan.Parameters.JoystickControl
{
    public class JoystickStatusesParameterDescriptor: ControllerParameterDescriptor
    {
        public JoystickStatusesParameterDescriptor(uint id, string name): base(ParameterType.Custom, id, name)
        {
        }

        public string Validate(JoystickStatusesParameter parameter)
        {
            return null;
        }

        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is JoystickStatusesParameter joystickStatusesParameter)
            {
                return Validate(joystickStatusesParameter);
            }

            // A null parameter also reaches this throw, because the type pattern does not match
            // null.
            throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new JoystickStatusesParameter(this);
        }
    }
}
