using RenviRio.Protocol;

namespace TormeVan.Parameters.MachineSensorReading
{
    /// <summary>
    /// Descriptor for the angle sensor reading; it accepts every value and creates the matching store instance.
    /// </summary>
    public class MachineSensorReadingParameterDescriptor : ControllerParameterDescriptor
    {
        public MachineSensorReadingParameterDescriptor(uint id, string name) : base(ParameterType.RawComputedData, id, name)
        {
        }

        public override string Validate(ControllerParameter parameter)
        {
            return parameter is MachineSensorReadingParameter ? null : throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new MachineSensorReadingParameter(this);
        }
    }
}
