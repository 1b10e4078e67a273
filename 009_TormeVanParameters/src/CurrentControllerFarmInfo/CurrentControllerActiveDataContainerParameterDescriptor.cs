/*
 * Describes a custom-type parameter and creates its stored instance as a
 * CurrentControllerActiveDataContainerInfoParameter bound to this descriptor.
 * Validate(ControllerParameter) accepts only that type and forwards it to the typed overload. For
 * any other type it throws ArgumentException.
 */
using RenviRio.Protocol;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
    public class CurrentControllerActiveDataContainerParameterDescriptor : ControllerParameterDescriptor
    {
        public CurrentControllerActiveDataContainerParameterDescriptor(uint id, string name) : base(ParameterType.Custom, id, name)
        {
        }

        /// <summary>
        /// Returns null whatever parameter it is given.
        /// </summary>
        public string Validate(CurrentControllerActiveDataContainerInfoParameter parameter)
        {
            return null;
        }

        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is CurrentControllerActiveDataContainerInfoParameter currentControllerActivePositionInfoParameter)
            {
                return Validate(currentControllerActivePositionInfoParameter);
            }

            // A null parameter also ends up here, because the type pattern does not match null.
            throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new CurrentControllerActiveDataContainerInfoParameter(this);
        }
    }
}
