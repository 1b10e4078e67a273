using RenviRio.Protocol;

namespace TormeVan.Parameters.MachineHours
{
    /// <summary>
    /// Descriptor for the machine hours reading; it accepts every value and creates the matching store instance.
    /// </summary>
    public class MachineHoursParameterDescriptor : ControllerParameterDescriptor
    {
        public MachineHoursParameterDescriptor(uint id, string name) : base(ParameterType.RawComputedData, id, name)
        {
        }

        public override string Validate(ControllerParameter parameter)
        {
            return parameter is MachineHoursParameter ? null : throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new MachineHoursParameter(this);
        }
    }
}
