/*
 * Reports whether the internet can be reached by sending one GET request to the URL stored in the
 * InternetCheckUrl preference, or to a built-in default. Any response that arrives within half a
 * second counts as online, whatever its status code. A timeout or any other exception is logged
 * and reported as offline.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;

namespace TormeVan.Core.Services
{
    /// <summary>
    /// The TormeVan app's copy of the SD7 app's internet check.
    /// </summary>
    public class HasInternetService : IHasInternetService
    {
        private readonly ILog _logger;
        
        public HasInternetService(global::Common.Tools.ILogProvider provider)
        {
            _logger = provider.GetLogger<HasInternetService>();
        }

        public async Task<bool> CheckForInternetConnection()
        {
            try
            {
                var timeout = new CancellationTokenSource();
                // When the 500 ms run out, GetAsync throws a cancellation exception, and the catch
                // below turns it into false.
                timeout.CancelAfter(TimeSpan.FromMilliseconds(500));
                using var client = new HttpClient();
                using var response = await client.GetAsync(Microsoft.Maui.Storage.Preferences.Default.Get("InternetCheckUrl", "https://google.com/generate_204"), timeout.Token);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return false;
            }
        }
    }
}
