/*
 * Describes the custom-type joystick control parameter and creates a JoystickControlParameter
 * bound to itself as the store instance. Validate(ControllerParameter) forwards only that type to
 * the typed overload and throws ArgumentException for any other type.
 */
using RenviRio.Protocol;

namespace TormeVan.Parameters.JoystickControl
{
    public class JoystickControlParameterDescriptor : ControllerParameterDescriptor
    {
        public  JoystickControlParameterDescriptor(uint id, string name) : base(ParameterType.Custom, id, name)
        {
        }

        public string Validate(JoystickControlParameter parameter)
        {
            return null;
        }

        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is JoystickControlParameter joystickControlParameter)
            {
                return Validate(joystickControlParameter);
            }

            // A null parameter ends up here as well, since the type pattern fails on null.
            throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new JoystickControlParameter(this);
        }
    }
}
