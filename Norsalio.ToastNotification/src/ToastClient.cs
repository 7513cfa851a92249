/*
 * Posts a JSON body to the toast server on this machine, building the address from saved settings
 * on every call.
 */
using Newtonsoft.Json.Linq;
using Norsalio.Common;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Norsalio.ToastNotification
{
    public class ToastClient
    {
        private static readonly Configuration config = new Configuration();
        /// <summary>
        /// One static HttpClient is reused by every ToastClient and every call.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();

        public async Task PostAsync(string url, string parameters, JObject body)
        {
            string scheme = config.GetBoolean("ToastNotifyUseSSL", false) ? "https" : "http";
            string uri = $"{scheme}://localhost:{config.GetInt("ToastNotifyServerPort", 0)}{url}" + (string.IsNullOrEmpty(parameters) ? "" : "?" + parameters);
            // The response status is not checked; only a failure to send faults the returned task.
            await httpClient.PostAsync(uri, new StringContent(body.ToString(), Encoding.UTF8, "application/json")).ConfigureAwait(false);
        }
    }
}
