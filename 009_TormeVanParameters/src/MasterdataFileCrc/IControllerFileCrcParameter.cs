/*
 * Polling parameter container that exposes resend and sent-to-controller flags for farm info,
 * unloads and transfers. It also raises an event when a file resend is requested and has methods
 * that raise or lower one ControllerFileCrcParameterFlags value.
 */
using TormeVan.Parameters.Common;
using TormeVan.Parameters.ControllerFileCrc;

namespace TormeVan.Parameters.MasterdataFileCrc
{
    public interface IControllerFileCrcParameter : IPollingParameterContainer
    {
        bool ResendFarmInfo { get; }
        bool ResendUnloads { get; }
        bool ResendTransfers { get; }
        bool NewFarmInfoSentToController { get; }
        bool NewUnloadsSentToController { get; }
        bool NewTransfersSentToController { get; }

        event EventHandler ResendFileRequested;
        void LowerFlag(ControllerFileCrcParameterFlags flagToLower);
        void RaiseFlag(ControllerFileCrcParameterFlags flagToRaise);
    }
}
