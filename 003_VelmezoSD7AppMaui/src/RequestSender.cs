/*
 * Sends a request after a short delay and then waits out a response window. If
 * CancelCurrentTimeout is not called within that window, it logs a warning, then on the main
 * thread hides the loading dialog and shows an alert whose action runs the timeout callback.
 */
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;

namespace Velmezo.SD7.App.Maui;

public class RequestSender : IRequestSender
{
    private ILog _logger;
    private CancellationTokenSource? _cts;
    private IUserDialogs _userDialogs;

    public RequestSender(ILogProvider logProvider, IUserDialogs userDialogs)
    {
        _logger = logProvider.GetLogger<RequestSender>();
        _userDialogs = userDialogs;
    }

    /// <summary>
    /// With the defaults, the request goes out after 500 ms and the alert fires 5000 ms later,
    /// about 5.5 s after the call.
    /// </summary>
    public async Task SendRequestWithTimeout(Action? requestMethod, Action? timedOutCallback, string? timedOutMessage, ushort delay = 500, ushort timeout = 5000)
    {
        await Task.Delay(TimeSpan.FromMilliseconds(delay)).ConfigureAwait(false);

        // A new source is created per call and replaces the field. CancelCurrentTimeout therefore
        // reaches only the most recent request, and earlier waits run to their timeout.
        _cts = new CancellationTokenSource();
        var token = _cts.Token;

        requestMethod?.Invoke();

        await ResponseTimeout(timeout, timedOutCallback, timedOutMessage, token).ConfigureAwait(false);
    }

    public void CancelCurrentTimeout()
    {
        _cts?.Cancel();
    }

    private async Task ResponseTimeout(ushort timeout, Action? timedOutMethod, string? timedOutMessage, CancellationToken cancelToken)
    {
        try
        {
            // Cancellation throws TaskCanceledException here. It is caught so control falls
            // through to the IsCancellationRequested check, which then skips the alert.
            await Task.Delay(timeout, cancelToken).ConfigureAwait(false);
        }
        catch (TaskCanceledException ex)
        {
            _logger.Info("Timeout Cancelled. " + ex.Message);
        }

        if (!cancelToken.IsCancellationRequested)
        {
            _logger.Warn(timedOutMessage ?? "");

            // Updating the Dialog requires that this is run on the main thread. Otherwise it will fail silently.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                _userDialogs.HideLoading();
                _userDialogs.Alert(new AlertConfig
                {
                    Title = timedOutMessage,
                    Message = "There was no response from the controller.",
                    OnAction = timedOutMethod,
                });
            });
        }
    }
}
