/*
 * Sends a request after a short delay, then waits for a reply and shows an alert on the UI thread
 * if none is reported in time. The code that handles the response must call CancelCurrentTimeout
 * to stop the alert. Only the most recent request's token is kept, so cancelling affects only the
 * latest request.
 */
using Acr.UserDialogs;
using Common.Logging;
using Common.Tools;
using Microsoft.Maui.ApplicationModel;

namespace TormeVan.Core.Communication
{
    public class RequestSender : IRequestSender
    {
        private ILog _logger;
        private IUserDialogs _userDialogs;
        CancellationTokenSource? _cts;

        public RequestSender(ILogProvider logProvider, IUserDialogs userDialogs)
        {
            _logger = logProvider.GetLogger<RequestSender>();
            _userDialogs = userDialogs;
        }

        public async Task SendRequestWithTimeout(Action requestMethod,
            Action? timedOutCallback,
            string? timedOutMessage,
            ushort delay = 500,
            ushort timeout = 5000)
        {
            // With the defaults, the request goes out 500 ms after the call and the alert appears
            // 5000 ms after that, about 5.5 s in total, unless the wait is cancelled.
            await Task.Delay(TimeSpan.FromMilliseconds(delay)).ConfigureAwait(false);

            var cts = new CancellationTokenSource();
            _cts = cts;

            requestMethod?.Invoke();

            await ResponseTimeout(timeout, timedOutCallback, timedOutMessage, cts.Token).ConfigureAwait(false);
        }

        /// <summary>
        /// Calling this before any request, or after a timeout has already fired, has no visible
        /// effect.
        /// </summary>
        public void CancelCurrentTimeout()
        {
            _cts?.Cancel();
        }

        private async Task ResponseTimeout(ushort timeout, Action? timedOutMethod, string? timedOutMessage, CancellationToken cancelToken)
        {
            try
            {
                await Task.Delay(timeout, cancelToken).ConfigureAwait(false);
            }
            catch (TaskCanceledException exc)
            {
                // Cancellation is the expected path, so it is logged at info level rather than
                // propagated.
                _logger.Info("Timeout Cancelled. " + exc.Message);
            }

            // This check comes after the catch so that a cancelled wait falls through without
            // alerting.
            if (!cancelToken.IsCancellationRequested)
            {
                _logger.Warn(timedOutMessage ?? "");
                // Dialogs are driven from the UI thread, since after ConfigureAwait(false) this
                // method may continue on a pool thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _userDialogs.HideLoading();
                    _userDialogs.Alert(
                        new AlertConfig
                        {
                            Title = timedOutMessage,
                            Message = "There was no response from the controller.",
                            OnAction = timedOutMethod
                        }
                    );
                });
            }
        }
    }
}
