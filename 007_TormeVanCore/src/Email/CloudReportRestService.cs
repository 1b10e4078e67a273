using System.Net.Http.Json;
using Microsoft.Maui.Storage;

namespace TormeVan.Core.Email
{
    /// <summary>
    /// Posts a transaction report (as JSON) to the cloud, which emails it to the address in it.
    /// The cloud's address is the preference CloudBaseUrl (the code names none); without it
    /// nothing is sent.
    /// </summary>
    public class CloudReportRestService : ICloudReportRestService
    {
        public const string ReportEndpoint = "/api/report/transactions";
        private readonly IPreferences _preferences;

        public CloudReportRestService(IPreferences preferences)
        {
            _preferences = preferences;
        }

        public async Task<bool> Send(TransactionExportContainer transactionExportContainer)
        {
            var baseUrl = _preferences.Get<string>("CloudBaseUrl", null);
            if (string.IsNullOrEmpty(baseUrl))
                return false;
            using var client = new HttpClient { BaseAddress = new Uri(baseUrl) };
            using var response = await client.PostAsJsonAsync(ReportEndpoint, transactionExportContainer);
            return response.IsSuccessStatusCode;
        }
    }
}
