using RenviRio.Protocol;

namespace TormeVan.Parameters.ControllerDateTime
{
    /// <summary>
    /// Descriptor for the controller clock; it accepts every value and creates the matching store instance.
    /// </summary>
    public class ControllerDateTimeParameterDescriptor : ControllerParameterDescriptor
    {
        public ControllerDateTimeParameterDescriptor(uint id, string name) : base(ParameterType.Custom, id, name)
        {
        }

        public override string Validate(ControllerParameter parameter)
        {
            return parameter is ControllerDateTimeParameter ? null : throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new ControllerDateTimeParameter(this);
        }
    }
}
