using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;

namespace Velmezo.SD7.App.Maui.Utils.Services
{
    public class HasInternetService : IHasInternetService
    {
        private readonly ILog _logger;
        
        public HasInternetService(Common.Tools.ILogProvider provider)
        {
            _logger = provider.GetLogger<HasInternetService>();
        }

        /// <summary>
        /// Any response, even an error status, counts as online. A timeout after 500 ms or any
        /// exception is logged and returns false. The address is a setting whose default is the
        /// public check page.
        /// </summary>
        public async Task<bool> CheckForInternetConnection()
        {
            try
            {
                var timeout = new CancellationTokenSource();
                timeout.CancelAfter(TimeSpan.FromMilliseconds(500));
                using var client = new HttpClient();
                using var response = await client.GetAsync(Preferences.Default.Get("InternetCheckUrl", "https://google.com/generate_204"), timeout.Token);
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
