/*
 * Runs a request and calls back with a message on timeout; the defaults are 500 and 5000 ms, and
 * ushort caps either value at 65535 ms.
 */
using System;
using System.Threading.Tasks;

namespace Velmezo.SD7.App.Maui
{
    public interface IRequestSender
    {
        Task SendRequestWithTimeout(Action requestMethod, Action timedOutCallback, string timedOutMessage, ushort delay = 500, ushort timeoutMs = 5000);
        void CancelCurrentTimeout();
    }
}
