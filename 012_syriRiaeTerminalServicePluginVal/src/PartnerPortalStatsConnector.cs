/*
 * Posts eTerminal statistics entries to a partner portal web API, using an app-only token from the
 * Microsoft identity platform obtained through MSAL. Each public send method gets a token,
 * serializes the entry to JSON, posts it to a fixed endpoint under the base URL, and throws if the
 * status is not successful. The MSAL client application is built by Init, or lazily on the first
 * token request, and all later calls then share it.
 */
using syriRia.eTerminalService.ExternalAPI;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Text;

namespace syriRia.eTerminalService.Plugin.Stats.ValreRen
{
    public class PartnerPortalStatsConnector
    {
        private readonly IPluginLogger mLogger;
        private string _BaseURL;
        private readonly string _ClientID;
        private readonly string _ClientSecret;
        private readonly string _TenantID;
        private readonly IEnumerable<string> _Scopes;
        /// <summary>
        /// Null until Init runs; GetTokenAsync calls Init if it is still null.
        /// </summary>
        private IConfidentialClientApplication _ConfidentialClientApplication;

        public PartnerPortalStatsConnector(IPluginLogger logger, StatSettings settings)
        {
            mLogger = logger;
            _BaseURL = settings.BaseURL;
            _ClientID = settings.ClientId;
            _ClientSecret = settings.ClientSecret;
            _TenantID = settings.TenantId;
            _Scopes = settings.Scopes;
        }

        public void Init()
        {
            _ConfidentialClientApplication = ConfidentialClientApplicationBuilder.Create(_ClientID)
                                        .WithClientSecret(_ClientSecret)
                                        .WithTenantId(_TenantID)
                                        .Build();
        }

        public async Task SendStatsEntry(ETerminalLogEntry entry)
        {
            var endpoint = $"/api/ETerminal/AddCompletedEntry";
            string token = await GetTokenAsync();
            var hrm = await PostRequestAsync(endpoint, token, entry);

            // Throws HttpRequestException for a non-2xx status, which faults the returned task so
            // the caller's continuation sees it.
            hrm.EnsureSuccessStatusCode();
        }

        public async Task SendInterruptedStatsEntry(ETerminalInterruptedLogEntry entry)
        {
            var endpoint = $"/api/ETerminal/AddInterruptedEntry";
            string token = await GetTokenAsync();
            var hrm = await PostRequestAsync(endpoint, token, entry);

            hrm.EnsureSuccessStatusCode();
        }

        private async Task<HttpResponseMessage> PostRequestAsync(string endpoint, string token, object content)
        {
            var httpClient = new HttpClient();
            // Removes every trailing slash and stores the result, so a base of "x/" plus
            // "/api/..." yields "x/api/..." with a single slash.
            if (_BaseURL.EndsWith('/')) _BaseURL = _BaseURL.TrimEnd('/');
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            var uri = _BaseURL + endpoint;
            var nativeContent = this.CreateNativeContent(content);
            var response = await httpClient.PostAsync(uri, nativeContent);

            var text = await response.Content.ReadAsStringAsync();

            // Any non-empty response body is logged at error level with its status code, whether
            // or not the request succeeded.
            if (!string.IsNullOrEmpty(text))
            {
                mLogger?.LogError($"PP-Stat-Response ({response.StatusCode}): {text}");
            }

            return response;
        }

        private async Task<string> GetTokenAsync()
        {
            if (_ConfidentialClientApplication == null) Init();

            // Uses the client credentials flow; reusing one application instance lets MSAL answer
            // repeated calls from its in-memory token cache.
            var request = _ConfidentialClientApplication.AcquireTokenForClient(_Scopes);
            var result = await request.ExecuteAsync();
            return result.AccessToken;
        }


        private StringContent CreateNativeContent(object contentObject)
        {
            // Null properties are omitted, and TypeNameHandling.Objects writes a $type property
            // naming the .NET type of each serialized object.
            JsonSerializerSettings jsonSettings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.Objects
            };

            return new StringContent(JsonConvert.SerializeObject(contentObject, jsonSettings), Encoding.UTF8, "application/json");
        }
    }
}
