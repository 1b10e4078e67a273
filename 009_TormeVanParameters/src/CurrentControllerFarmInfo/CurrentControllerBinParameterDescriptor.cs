/*
 * Describes a custom-type parameter whose store instance is a CurrentControllerBinInfoParameter
 * tied to this descriptor. Validate(ControllerParameter) passes only that type on to the typed
 * overload and throws ArgumentException for every other type.
 */
using RenviRio.Protocol;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
    public class CurrentControllerBinParameterDescriptor : ControllerParameterDescriptor
    {
        public CurrentControllerBinParameterDescriptor(uint id, string name) : base(ParameterType.Custom, id, name)
        {
        }

        public string Validate(CurrentControllerBinInfoParameter parameter)
        {
            // Returns null for any parameter.
            return null;
        }

        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is CurrentControllerBinInfoParameter currentControllerActivePositionInfoParameter)
            {
                return Validate(currentControllerActivePositionInfoParameter);
            }

            // A null argument also throws here, since the type pattern never matches null.
            throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new CurrentControllerBinInfoParameter(this);
        }
    }
}
