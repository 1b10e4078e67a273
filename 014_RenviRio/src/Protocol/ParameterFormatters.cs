namespace RenviRio.Protocol
{
    public interface IParameterReadFormatter
    {
        Packet Packet { get; }

        /// <summary>
        /// Starts a new request for the address, dropping what was added before.
        /// </summary>
        void Initialize(byte address);

        void Add(ControllerParameter parameter);

        void CompletePacket();
    }

    /// <summary>
    /// A read request: the 2-byte ids of the parameters wanted. The controller answers with a
    /// ParamRdResult.
    /// </summary>
    public class ParameterReadFormatter : PacketFormatter, IParameterReadFormatter
    {
        public ParameterReadFormatter() : this(PacketType.ParamRd)
        {
        }

        protected ParameterReadFormatter(PacketType packetType) : base(packetType)
        {
        }

        public void Initialize(byte address) => CreatePacket(address);

        public void Add(ControllerParameter parameter) => AddUInt16((ushort)parameter.Descriptor.Id);
    }

    /// <summary>
    /// A read request answered with a ParamExtRdResult, whose values may exceed 255 bytes.
    /// </summary>
    public class ParameterExtendedReadFormatter : ParameterReadFormatter
    {
        public ParameterExtendedReadFormatter() : base(PacketType.ParamExtRd)
        {
        }
    }

    /// <summary>
    /// A write: per parameter its 2-byte id, the 2-byte length of its value and the value
    /// (GetBytes). The controller answers with a SetParamResult.
    /// </summary>
    public class ParameterSetFormatter : PacketFormatter
    {
        public ParameterSetFormatter() : base(PacketType.SetParam)
        {
        }

        public void Add(ControllerParameter parameter)
        {
            var value = parameter.GetBytes() ?? Array.Empty<byte>();
            AddUInt16((ushort)parameter.Descriptor.Id);
            AddUInt16((ushort)value.Length);
            AddBytes(value);
        }
    }
}
