/*
 * Describes machine status controller parameters: it builds MachineStatusParameter store instances
 * and dispatches validation by runtime type. Validating a MachineStatusParameter yields null, and
 * any other parameter type throws ArgumentException.
 */
using System;
using TormeVan.Common.Enums;
using RenviRio.Protocol;
using ParameterType = RenviRio.Protocol.ParameterType;

namespace TormeVan.Parameters.MachineStatus
{
    internal class MachineStatusParameterDescriptor : ControllerParameterDescriptor
    {
        public MachineStatusParameterDescriptor(uint id, string name) : base(ParameterType.MachineStatusParameterType, id, name)
        {
        }

        public string Validate(MachineStatusParameter parameter)
        {
            return null;
        }

        /// <summary>
        /// The pattern match routes to the typed overload, so a null or foreign parameter ends in
        /// the exception.
        /// </summary>
        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is MachineStatusParameter machineStatusParameter)
                return Validate(machineStatusParameter);

            throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        /// <summary>
        /// Each call returns a new parameter bound to this descriptor.
        /// </summary>
        public override ControllerParameter CreateStoreInstance()
        {
            return new MachineStatusParameter(this);
        }
    }
}
