/*
 * Declares sending a request under a timeout, with a callback and cancellation.
 */
namespace TormeVan.Maui;

public interface IRequestSender
{
	Task SendRequestWithTimeout(Action requestMethod, Action timedOutCallback, string timedOutMessage, ushort delay = 500, ushort timeoutMs = 5000);
	void CancelCurrentTimeout();
}
