/*
 * Decodes a 16-bit file-status word into six read-only flags: bits 0 to 2 are the resend requests
 * and bits 6 to 8 the sent-to-controller markers, and all other bits are ignored. For example,
 * 0x0041 sets only ResendFarmInfo and NewFarmInfoSentToController.
 */
namespace TormeVan.Parameters.ControllerFileCrc
{
    public class ControllerFileStatus
    {
        private static bool IsBitSet(short value, byte position)
        {
            return (value >> position & 1) != 0;
        }

        public ControllerFileStatus(short value)
        {
            ResendFarmInfo = IsBitSet(value, 0);
            ResendUnloads = IsBitSet(value, 1);
            ResendTransfers = IsBitSet(value, 2);
            NewFarmInfoSentToController = IsBitSet(value, 6);
            NewUnloadsSentToController = IsBitSet(value, 7);
            NewTransfersSentToController = IsBitSet(value, 8);
        }

        public bool ResendFarmInfo { get; }
        public bool ResendUnloads { get; }
        public bool ResendTransfers { get; }
        public bool NewFarmInfoSentToController { get; }
        public bool NewUnloadsSentToController { get; }
        public bool NewTransfersSentToController { get; }
    }
}
