using System.Text;

namespace RenviRio.Protocol.Messages.DataPages
{
    /// <summary>
    /// Who a device is, as its DeviceInfoResult reports it. Payload: part number (4 bytes),
    /// hardware platform (1), major, minor, patch, build (2 each), then the device name and the
    /// serial number, each as a 1-byte length and UTF-8 text. Little endian throughout.
    /// </summary>
    public class DeviceInformation
    {
        public string DeviceName { get; set; } = string.Empty;

        public string SerialNumber { get; set; } = string.Empty;

        public uint PartNumber { get; set; }

        public HardwarePlatForm HardwarePlatform { get; set; }

        public SoftwareVersion ApplicationSoftwareVersion { get; set; } = new SoftwareVersion();

        public byte[] ToBytes()
        {
            var v = ApplicationSoftwareVersion;
            var bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes(PartNumber));
            bytes.Add((byte)HardwarePlatform);
            foreach (var part in new[] { v.Major, v.Minor, v.Patch, v.Build })
            {
                bytes.AddRange(BitConverter.GetBytes(part));
            }

            foreach (var text in new[] { DeviceName, SerialNumber })
            {
                var utf8 = Encoding.UTF8.GetBytes(text ?? string.Empty).Take(byte.MaxValue).ToArray();
                bytes.Add((byte)utf8.Length);
                bytes.AddRange(utf8);
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Null when the payload is shorter than it says it is.
        /// </summary>
        public static DeviceInformation FromBytes(byte[] payload)
        {
            if (payload.Length < 14)
                return null;
            var info = new DeviceInformation
            {
                PartNumber = BitConverter.ToUInt32(payload, 0),
                HardwarePlatform = (HardwarePlatForm)payload[4],
                ApplicationSoftwareVersion = new SoftwareVersion
                {
                    Major = BitConverter.ToUInt16(payload, 5),
                    Minor = BitConverter.ToUInt16(payload, 7),
                    Patch = BitConverter.ToUInt16(payload, 9),
                    Build = BitConverter.ToUInt16(payload, 11),
                },
            };
            var index = 13;
            var texts = new string[2];
            for (var i = 0; i < 2; i++)
            {
                if (index >= payload.Length || index + 1 + payload[index] > payload.Length)
                    return null;
                texts[i] = Encoding.UTF8.GetString(payload, index + 1, payload[index]);
                index += 1 + payload[index];
            }

            info.DeviceName = texts[0];
            info.SerialNumber = texts[1];
            return info;
        }
    }
}
