/*
 * Describes the controller file-status parameter as a complex parameter and creates
 * ControllerFileCrcParameter stores for it. Validation returns null for that parameter type
 * without checking its bytes, and throws ArgumentException for any other type.
 */
using System;
using RenviRio.Protocol;

namespace TormeVan.Parameters.ControllerFileCrc
{
    public class ControllerFileCrcParameterDescriptor : ControllerParameterDescriptor
    {
        public ControllerFileCrcParameterDescriptor(uint id, string name) :
            base(ParameterType.ComplexParameter, id, name)
        {
        }
        
        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is ControllerFileCrcParameter)
                return Validate();

            throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new ControllerFileCrcParameter(this);
        }
    }
}
