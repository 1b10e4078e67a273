/*
 * Describes a custom-type parameter and creates a CurrentControllerCropInfoParameter bound to
 * itself as the store instance. Validate(ControllerParameter) forwards only that type to the typed
 * overload and throws ArgumentException for any other type.
 */
using RenviRio.Protocol;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
    public class CurrentControllerCropParameterDescriptor : ControllerParameterDescriptor
    {
        public CurrentControllerCropParameterDescriptor(uint id, string name) : base(ParameterType.Custom, id, name)
        {
        }

        public string Validate(CurrentControllerCropInfoParameter parameter)
        {
            // Returns null for any parameter given.
            return null;
        }

        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is CurrentControllerCropInfoParameter currentControllerCropInfoParameter)
            {
                return Validate(currentControllerCropInfoParameter);
            }

            // A null parameter reaches this throw too, because the type pattern fails on null.
            throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new CurrentControllerCropInfoParameter(this);
        }
    }
}
