/*
 * Describes the unload-detected parameter as a duplex stream and, through CreateStoreInstance,
 * produces UnloadDetectedParameter instances bound to itself.
 */
using TormeVan.Common;
using RenviRio.Protocol;
using System;

namespace TormeVan.Parameters.UnloadWeightChange
{
    public class UnloadDetectedParameterDescriptor : ControllerParameterDescriptor
    {
        public UnloadDetectedParameterDescriptor(UInt32 id, String name) : base(ParameterType.DuplexStream, id, name)
        {
        }

        public string Validate(UnloadDetectedParameter parameter)
        {
            return null;
        }

        /// <summary>
        /// Dispatches to the typed overload, which returns null for any UnloadDetectedParameter;
        /// any other parameter type, including null, throws ArgumentException.
        /// </summary>
        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is UnloadDetectedParameter)
            {
                return Validate(parameter as UnloadDetectedParameter);
            }
            else
            {
                throw new ArgumentException("Incorrect parameter type for validation.");
            }
        }

        public override string Validate()
        {
            return null;
        }

        /// <summary>
        /// The new parameter keeps this descriptor, whose Id it passes in its ValueUpdated events.
        /// </summary>
        public override ControllerParameter CreateStoreInstance()
        {
            return new UnloadDetectedParameter(this);
        }
    }
}
