/*
 * Describes the custom-type EEPROM CRC parameter and creates an EepromCrcDataParameter bound to
 * itself as the store instance. Validate(ControllerParameter) forwards only that type to the typed
 * overload and throws ArgumentException for all others.
 */
using RenviRio.Protocol;

namespace TormeVan.Parameters.EepromCrcData
{
    public class EepromCrcDataParameterDescriptor: ControllerParameterDescriptor
    {
        public EepromCrcDataParameterDescriptor(uint id, string name) : base(ParameterType.Custom, id, name)
        {
        }

        public string Validate(EepromCrcDataParameter parameter)
        {
            return null;
        }

        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is EepromCrcDataParameter eepromCrcDataParameter)
            {
                return Validate(eepromCrcDataParameter);
            }

            // A null parameter also throws here, because the type pattern does not match null.
            throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new EepromCrcDataParameter(this);
        }
    }
}
