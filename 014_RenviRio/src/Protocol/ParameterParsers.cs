namespace RenviRio.Protocol
{
    public class ParameterReadResultFragment
    {
        public ushort? ParameterId { get; set; }

        public byte? ResultCode { get; set; }

        public byte[] Value { get; set; }
    }

    public class ParameterExtendedReadResponseFragment : ParameterReadResultFragment
    {
    }

    /// <summary>
    /// Reads the fragments of a ParamRdResult or SetParamResult: 2-byte id, result code, 1-byte
    /// length, value. Any other packet type gives no fragments.
    /// </summary>
    public static class ParameterReadParser
    {
        public static IList<ParameterReadResultFragment> GetParameterResults(Packet packet, ref int byteIndex)
        {
            var results = new List<ParameterReadResultFragment>();
            if (packet.Type != PacketType.ParamRdResult && packet.Type != PacketType.SetParamResult)
                return results;
            while (ParameterFragments.TryRead(packet.Payload, ref byteIndex, 1, out var id, out var code, out var value))
            {
                results.Add(new ParameterReadResultFragment { ParameterId = id, ResultCode = code, Value = value });
            }

            return results;
        }
    }

    /// <summary>
    /// Reads the fragments of a ParamExtRdResult: 2-byte id, result code, 2-byte length, value.
    /// Any other packet type gives no fragments.
    /// </summary>
    public static class ParameterExtendedReadParser
    {
        public static IList<ParameterExtendedReadResponseFragment> GetExtendedParameterResults(Packet packet, ref int byteIndex)
        {
            var results = new List<ParameterExtendedReadResponseFragment>();
            if (packet.Type != PacketType.ParamExtRdResult)
                return results;
            while (ParameterFragments.TryRead(packet.Payload, ref byteIndex, 2, out var id, out var code, out var value))
            {
                results.Add(new ParameterExtendedReadResponseFragment { ParameterId = id, ResultCode = code, Value = value });
            }

            return results;
        }
    }

    internal static class ParameterFragments
    {
        /// <summary>
        /// Reads one id, result code, length (of lengthSize bytes) and value; false, leaving the
        /// index, when the payload ends before the fragment does.
        /// </summary>
        internal static bool TryRead(byte[] payload, ref int index, int lengthSize, out ushort id, out byte code, out byte[] value)
        {
            id = 0;
            code = 0;
            value = null;
            var header = 3 + lengthSize;
            if (payload.Length - index < header)
                return false;
            var length = lengthSize == 1 ? payload[index + 3] : payload[index + 3] | payload[index + 4] << 8;
            if (payload.Length - index - header < length)
                return false;
            id = (ushort)(payload[index] | payload[index + 1] << 8);
            code = payload[index + 2];
            value = payload.AsSpan(index + header, length).ToArray();
            index += header + length;
            return true;
        }
    }
}
