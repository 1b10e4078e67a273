/*
 * Describes the smart-filter result block as a RawComputedData parameter and creates
 * SmartFilterResultParameter instances for it. Validation returns null for any such instance and
 * throws ArgumentException for every other parameter type.
 */
using RenviRio.Protocol;
using System;

namespace TormeVan.Parameters.SmartFilterResult
{
    internal class SmartFilterResultDescriptor : ControllerParameterDescriptor
    {
        public SmartFilterResultDescriptor(uint id, string name) : base(ParameterType.RawComputedData, id, name)
        {
        }

        public string Validate(SmartFilterResultParameter parameter)
        {
            return null;
        }

        /// <summary>
        /// Dispatches to the typed overload, which returns null for every instance it receives; a
        /// parameter of any other type throws instead.
        /// </summary>
        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is SmartFilterResultParameter smartFilterResultParameter)
            {
                return Validate(smartFilterResultParameter);
            }

            throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new SmartFilterResultParameter(this);
        }
    }
}
