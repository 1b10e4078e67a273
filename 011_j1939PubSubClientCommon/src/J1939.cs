/*
 * Holds J1939 constants and the message value type, and converts messages to and from a four-byte
 * header followed by data. BytesToJ1939Message reverses the wire header so that the header
 * constructor can read it as one integer and extract the 18-bit PGN, the priority and the source
 * address. J1939MessageToBytes packs the same fields back in the same order. In both directions
 * the PF byte decides addressing: a PF of 240 or more (PDU2) means broadcast, with PS as group
 * extension, and a PF below 240 (PDU1) means PS holds the destination address.
 */
using System;
using System.Text;

namespace j1939PubSubClient.Common
{
    public static  class J1939
    {
        public const ushort J1939StandardMessageLength = 8;
        public const ushort ServiceToolSourceAddress = 249;
        public const ushort J1939GlobalAddress = 255;
        public const ushort J1939RequestMessagePgn = 0xEA00;
        public const ushort J1939ClaimAddressMessagePgn = 0xEE00;
        public const ushort J1939Ef00MessagePgn = 0xEF00;
        public const uint J1939ServerHeartBeat = 0x10000;

        public static J1939Message GetClaimAddressRequest()
        {
            // The three data bytes carry the requested PGN 0xEE00 low byte first, sent from the
            // service tool address to the global address at priority 6.
            byte[] claimAddressRequestData = { 0x00, 0xEE, 0x00 };
            return new J1939Message(J1939RequestMessagePgn, (byte)ServiceToolSourceAddress, (byte)J1939GlobalAddress, 6, claimAddressRequestData);
        }


        public static readonly byte[] J1939NameMessage = { (byte)J1939.ServiceToolSourceAddress, 0x00, 0x00, 0x60, 0x49, 0x00, 0x81, 0, 0, 0 };
    }



    //       IDENTIFIER
    //bit                     28                                                 0
    //                         XXXXXXXXXXXXXXXXXXXXXXXXXXXXX
    //       priority           PGN                source
    //  bit 27     ---             0  

    public struct J1939Message
    {
        public static int HeaderLength = 4;
        private const int MAXPRIORITY = 7;
        public static readonly byte NULL = 0xFE;
        public static readonly byte BROADCAST = 255;  // Use for messages which are broadcast only
        public static readonly byte PDU2START = 240;

        //PGN:0x10000 SA:0x0 Priority:0 Data:0x0
        //PGN:0xF004 SA:0x0 Priority:6 Data:0x0 0x0 0x0 0x0 0x0 0xFF 0x7D 0xFF

        public J1939Message(uint pgn, byte sa, byte da, byte priority, byte[] data)
        {
            // Priority fills three header bits, so only 0 to 7 fit.
            if (priority > MAXPRIORITY) throw new ArgumentOutOfRangeException("priority must be 0-7");
            Priority = priority;
            PGN = pgn;
            SA = sa;
            Data = data;
            DataLength = data.Length;
            // A struct constructor must assign every field before calling instance methods, so DA
            // gets a placeholder that the Setup overloads overwrite.
            DA = 0;

            // PGN 0xF004 gives PF 0xF0 (240), so it takes the broadcast path and da is ignored;
            // PGN 0xEA00 gives PF 0xEA and keeps da.
            PGNtoPF(PGN, out byte PF); // If PDU2 or above, destination not required
            if (PF >= PDU2START) SetupJ1939Message(pgn, sa, data);
            else SetupJ1939Message(pgn, sa, da, data);
        }

        public J1939Message(byte[] header, byte[] data)
        {
            // Example: wire bytes 18 F0 04 00 are reversed into header 00 04 F0 18, which reads as
            // 0x18F00400 on a little-endian host; masking and shifting gives PGN 0xF004.
            uint pgn = (uint)(BitConverter.ToInt32(header, 0) & 0x03FFFF00)>>8;
            PGNtoPF(pgn, out byte PF, out byte PS);
            if (PF >= PDU2START) // then PGN_PDU2 no destination address
            {
                PGN = pgn;
                DA = BROADCAST; // PS is group extension
            }
            else
            {
                // For PDU1 the low byte is the destination, so 0xEA05 becomes PGN 0xEA00 with DA
                // 5.
                PGN = pgn & 0x03FF00;
                DA = (byte)(pgn & 0xFF); // PS is destination address
            }
 
            SA = header[0];
            // Priority is held in bits 2 to 4 of the most significant header byte, so 0x18 yields
            // 6.
            Priority = (byte)((header[3]&0x1C)>>2);
            Data = data;
            DataLength = data.Length;
        }

        public static J1939Message BytesToJ1939Message(byte [] bytes)
        {
            // If there are fewer than four bytes, this length is negative and the array allocation
            // throws.
            int datalength = bytes.Length - HeaderLength;
            byte[] data = new byte[datalength];
            byte[] header = new byte[HeaderLength];

            System.Array.Copy(bytes, HeaderLength , data, 0, datalength);
            // The bytes are reversed so that BitConverter on a little-endian host treats bytes[0]
            // as the most significant byte.
            header[0] = bytes[3];
            header[1] = bytes[2];
            header[2] = bytes[1];
            header[3] = bytes[0];

            return (new J1939Message(header, data));
        }

        public static byte[] J1939MessageToBytes(J1939Message msg)
        {
            PGNtoPF(msg.PGN, out byte PF, out byte PS);
            byte[] b = new byte[msg.DataLength + HeaderLength];

            // Priority goes into bits 2 to 4 and PGN bits 16 to 17 go into bits 0 to 1, matching
            // the mask the header constructor uses.
            b[0] = (byte)((msg.Priority << 2) | (byte)(msg.PGN >> 16)); 
            if (PF >= PDU2START)
            {
                b[1] = PF;
                b[2] = PS;
            }
            else
            {
                b[1] = PF;
                // For PDU1 the destination takes the PS slot, and the low byte of PGN is dropped.
                b[2] = msg.DA;
            }
            b[3] = msg.SA;

            // Data must hold at least DataLength bytes.
            System.Array.Copy(msg.Data, 0, b, HeaderLength, msg.DataLength);
            return b;
        }

        public uint PGN { get; set; }
        public byte DA { get; set; }
        public byte SA { get; set; }
        public byte Priority { get; set; }
        public byte[] Data { get; set; }
        public int DataLength { get; set; }

        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("0x{0:x2} ", b);
            return hex.ToString();
        }

        public override string ToString()
        {
            StringBuilder build = new StringBuilder();
            build.AppendFormat("PGN:0x{0:X} ",PGN);
            build.AppendFormat("SA:0x{0:X} ",SA);
            // DA is printed for every PGN below 0xFF00.
            if (PGN < 0xFF00)
                build.AppendFormat("DA:0x{0:X} ",DA);
            build.AppendFormat("Priority:{0} ", Priority);
            build.AppendFormat("Data:{0} ",ByteArrayToString(Data));
            return build.ToString();
        }

        private void
        SetupJ1939Message(uint pgn, byte sa, byte[] data)
        {
            PGNtoPF(PGN, out byte PF);
            // This overload accepts only PDU2 PGNs and forces a broadcast destination.
            if (PF < PDU2START) throw new ArgumentOutOfRangeException("incorrect PGN range");
            SetupJ1939Message(pgn, sa, BROADCAST, data);
        }

        private void
        SetupJ1939Message(uint pgn, byte sa, byte ps, byte[] data)
        {
            PGNtoPF(PGN, out byte PF);
            DA = ps;
            // A PDU2 PGN is only valid when the destination is broadcast.
            if (PF >= PDU2START  &&  ps != BROADCAST) throw new ArgumentOutOfRangeException("pgn and da range error");

            PGN = pgn;
            SA = sa;
            Data = data;
            DataLength = data.Length;  
        }

        static void
        PGNtoPF(uint pgn, out byte pf)
        {
            // PF is bits 8 to 15 of the PGN.
            pf = (byte)((pgn & 0xFF00) >> 8);
        }

        static void
        PGNtoPF(uint pgn, out byte pf, out byte ps)
        {
            pf = (byte)((pgn & 0xFF00) >> 8);
            ps = (byte)(pgn & 0xFF);
        }

    }
}
