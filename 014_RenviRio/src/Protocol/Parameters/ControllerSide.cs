namespace RenviRio.Protocol.Parameters
{
    /// <summary>
    /// The controller's side of the parameter messages: what a read or set request asks for.
    /// </summary>
    public static class ParameterRequestParser
    {
        /// <summary>
        /// The ids of a ParamRd or ParamExtRd request.
        /// </summary>
        public static IList<ushort> GetRequestedIds(Packet packet)
        {
            var ids = new List<ushort>();
            for (var i = 0; i + 1 < packet.Payload.Length; i += 2)
            {
                ids.Add((ushort)(packet.Payload[i] | packet.Payload[i + 1] << 8));
            }

            return ids;
        }

        /// <summary>
        /// The ids and values of a SetParam request, up to the first fragment that is cut short.
        /// </summary>
        public static IList<(ushort Id, byte[] Value)> GetSetValues(Packet packet)
        {
            var values = new List<(ushort, byte[])>();
            var p = packet.Payload;
            var i = 0;
            while (p.Length - i >= 4)
            {
                var length = p[i + 2] | p[i + 3] << 8;
                if (p.Length - i - 4 < length)
                    break;
                values.Add(((ushort)(p[i] | p[i + 1] << 8), p.AsSpan(i + 4, length).ToArray()));
                i += 4 + length;
            }

            return values;
        }
    }

    /// <summary>
    /// Builds a ParamRdResult, SetParamResult or ParamExtRdResult, one fragment per parameter, as
    /// ParameterReadParser and ParameterExtendedReadParser read them.
    /// </summary>
    public class ParameterResultFormatter : PacketFormatter
    {
        public ParameterResultFormatter(PacketType resultType) : base(resultType)
        {
        }

        /// <summary>
        /// A value longer than the result's length field allows (255 bytes outside ParamExtRdResult)
        /// is sent empty with result code Other.
        /// </summary>
        public void Add(ushort id, ParameterResultCode resultCode, byte[] value)
        {
            var extended = PacketType == PacketType.ParamExtRdResult;
            value ??= Array.Empty<byte>();
            if (value.Length > (extended ? ushort.MaxValue : byte.MaxValue))
            {
                (resultCode, value) = (ParameterResultCode.Other, Array.Empty<byte>());
            }

            AddUInt16(id);
            AddByte((byte)resultCode);
            if (extended)
                AddUInt16((ushort)value.Length);
            else
                AddByte((byte)value.Length);
            AddBytes(value);
        }
    }
}
