/*
 * Describes the Merlin weight parameter type and creates its store instance. Validation returns
 * null for the descriptor itself and for any MerlinWeightParameter. Any other ControllerParameter,
 * or null, makes the base-typed overload throw ArgumentException. CreateStoreInstance returns a
 * new MerlinWeightParameter bound to this descriptor.
 */
using System;
using RenviRio.Protocol;

namespace TormeVan.Parameters.Merlin
{
    public class MerlinWeightParameterDescriptor : ControllerParameterDescriptor
    {
        public MerlinWeightParameterDescriptor(uint id, string name) : base(ParameterType.MerlinWeight, id, name)
        {
        }

        public string Validate(MerlinWeightParameter parameter)
        {
            return null;
        }

        public override string Validate(ControllerParameter parameter)
        {
            // The type pattern is false for null, so a null parameter also takes the throwing
            // branch.
            return (parameter is MerlinWeightParameter merlinWeightParameter) ?
                Validate(merlinWeightParameter) : throw new ArgumentException("Incorrect parameter type for validation.");
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new MerlinWeightParameter(this);
        }
    }
}
