/*
 * Describes machine control setting parameters: it creates their MachineControlParameter instances
 * and validates only that a parameter is of that type, returning null for each of them.
 */
using RenviRio.Protocol;

namespace TormeVan.Parameters.MachineControl
{
    internal class MachineControlParameterDescriptor :
        ControllerParameterDescriptor
    {

        public MachineControlParameterDescriptor(uint id, string name)
            : base(ParameterType.MachineControlSetting, id, name) {}


        public string Validate(MachineControlParameter parameter)
        {
            return null;
        }

        public override string Validate(ControllerParameter parameter)
        {
            // Any other ControllerParameter type throws ArgumentException; a
            // MachineControlParameter goes to the typed overload, which returns null for every
            // input.
            if(parameter is MachineControlParameter)
                return Validate((MachineControlParameter)parameter);
            throw new ArgumentException(@"Incorrect parameter type for validation.");
        }


        public override string Validate()
        {
            return null;
        }
        public override ControllerParameter CreateStoreInstance()
        {
            return new MachineControlParameter(this);
        }
    }
}
