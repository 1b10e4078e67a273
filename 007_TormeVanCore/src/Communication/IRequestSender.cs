/*
 * Sends a request under a timeout that can be cancelled; on expiry a callback runs and a message
 * is supplied. delay defaults to 500 and timeoutMs to 5000.
 */
using System;
using System.Threading.Tasks;

namespace TormeVan.Core.Communication
{
    public interface IRequestSender
    {
        void CancelCurrentTimeout();
        Task SendRequestWithTimeout(Action requestMethod, Action timedOutCallback, string timedOutMessage, ushort delay = 500, ushort timeoutMs = 5000);
    }
}
