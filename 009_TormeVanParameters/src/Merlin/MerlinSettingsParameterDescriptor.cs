/*
 * Describes the settings block as a RawComputedData parameter and creates MerlinSettingsParameter
 * instances for it. Validation returns null for any settings instance and throws ArgumentException
 * for any other parameter type.
 */
using System;
using RenviRio.Protocol;

namespace TormeVan.Parameters.Merlin
{
    public class MerlinSettingsParameterDescriptor : ControllerParameterDescriptor
    {
        public MerlinSettingsParameterDescriptor(uint id, string name) : base(ParameterType.RawComputedData, id, name)
        {
        }

        public string Validate(MerlinSettingsParameter parameter)
        {
            return null;
        }

        /// <summary>
        /// Sends a settings instance to the typed overload above, which returns null for every
        /// instance; any other type throws.
        /// </summary>
        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is MerlinSettingsParameter merlinSettingsParameter)
            {
                return Validate(merlinSettingsParameter);
            }

            throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new MerlinSettingsParameter(this);
        }
    }
}
