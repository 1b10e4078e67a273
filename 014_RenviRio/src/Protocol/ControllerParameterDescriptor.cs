namespace RenviRio.Protocol
{
    /// <summary>
    /// What a controller parameter is: its id on the wire, its kind, name and units.
    /// </summary>
    public abstract class ControllerParameterDescriptor
    {
        protected ControllerParameterDescriptor(ParameterType parameterType, uint id, string name)
        {
            ParameterType = parameterType;
            Id = id;
            Name = name;
        }

        public ParameterType ParameterType { get; }

        public uint Id { get; }

        public string Name { get; }

        public string Units { get; set; }

        public string Description => Units == null ? Name : $"{Name} ({Units})";

        /// <summary>
        /// Null when the parameter's value fits this descriptor, otherwise the reason.
        /// </summary>
        public abstract string Validate(ControllerParameter parameter);

        /// <summary>
        /// Null when the descriptor itself is consistent, otherwise the reason.
        /// </summary>
        public abstract string Validate();

        public abstract ControllerParameter CreateStoreInstance();
    }

    public class NumericParameterDescriptor : ControllerParameterDescriptor
    {
        public NumericParameterDescriptor(ParameterType parameterType, uint id, string name, bool isSigned, int width)
            : base(parameterType, id, name)
        {
            IsSigned = isSigned;
            Width = width;
        }

        public bool IsSigned { get; }

        /// <summary>
        /// Bytes of the value on the wire, 1 to 8.
        /// </summary>
        public int Width { get; }

        /// <summary>
        /// Decimal places: the value is the wire integer divided by 10 to this power.
        /// </summary>
        public int Scale { get; set; }

        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is not NumericParameter numeric)
                throw new ArgumentException("Incorrect parameter type for validation.");
            return numeric.GetBytes().Length == Width ? null : $"{Name}: value is not {Width} bytes";
        }

        public override string Validate()
        {
            return Width is >= 1 and <= 8 ? null : $"{Name}: width {Width} is not 1 to 8 bytes";
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new NumericParameter(this);
        }
    }

    public class StringParameterDescriptor : ControllerParameterDescriptor
    {
        public StringParameterDescriptor(uint id, string name) : base(ParameterType.String, id, name)
        {
        }

        public override string Validate(ControllerParameter parameter)
        {
            if (parameter is not StringParameter)
                throw new ArgumentException("Incorrect parameter type for validation.");
            return null;
        }

        public override string Validate()
        {
            return null;
        }

        public override ControllerParameter CreateStoreInstance()
        {
            return new StringParameter(this);
        }
    }
}
