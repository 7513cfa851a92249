/*
 * Sends HTTP requests to a G-Core server with Basic authentication and returns each reply's status
 * code together with its body parsed as JSON. Every request goes through SendAsync, which builds a
 * new client through CreateClient from the configuration values and disposes it once the reply is
 * read. GetAsync, PostAsync, PutTextAsync and PostFileAsync only pick the HTTP method and the body
 * format for subclasses. Login uses the same client builder, but with values given by the caller,
 * and sends one fixed request.
 */
using Norsalio.Common;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Norsalio.Manager.GCore
{
    public class RestClient
    {
        static Logger logger = new Logger("RestClient");
        static Configuration config = new Configuration();

        public RestClient() { }

        /// <summary>
        /// The G-Core values are read at each call, so what the tray program saves is used without
        /// a restart. G-Core has a self-signed certificate, which is accepted.
        /// </summary>
        private static HttpClient CreateClient(string host, string port, bool useSSL, string user, string password)
        {
            var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => true };
            var client = new HttpClient(handler) { BaseAddress = new Uri($"{(useSSL ? "https" : "http")}://{host}:{port}") };
            // The header value is the Base64 of the UTF-8 text "user:password"; for example, user
            // "a" and password "b" give "YTpi".
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{password}")));
            return client;
        }

        private async Task<(HttpStatusCode, JToken?)> SendAsync(HttpMethod method, string url, string parameters, HttpContent? content)
        {
            var settings = Properties.Settings.Default;
            // Each value is read from config by key, with the matching Properties.Settings value
            // passed as the second argument.
            using (var client = CreateClient(config.Get("GCoreHost", settings.GCoreHost), config.Get("GCorePort", settings.GCorePort.ToString()),
                config.GetBoolean("GCoreUseSSL", settings.GCoreUseSSL), config.Get("GCoreUser", settings.GCoreUser), config.Get("GCorePasswd", settings.GCorePasswd)))
            {
                // The query string is added only when parameters is non-empty; for example,
                // "/api/x" with "a=1" becomes "/api/x?a=1", which is then resolved against
                // BaseAddress.
                var request = new HttpRequestMessage(method, string.IsNullOrEmpty(parameters) ? url : url + "?" + parameters) { Content = content };
                // The status is not checked here, so error replies are returned to the caller with
                // their status and body like any other reply.
                var response = await client.SendAsync(request).ConfigureAwait(false);
                string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                logger.Debug($"{method} {url}: {response.StatusCode}");
                // An empty or whitespace-only body gives null; any other text must be valid JSON,
                // or JToken.Parse throws and the exception reaches the caller.
                return (response.StatusCode, string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text));
            }
        }

        protected async Task<(HttpStatusCode, JObject?)> GetAsync(string url, string parameters)
        {
            (var status, var token) = await SendAsync(HttpMethod.Get, url, parameters, null).ConfigureAwait(false);
            // The cast gives null when the reply is a JSON array or a plain value, even if the
            // status is OK.
            return (status, token as JObject);
        }

        protected Task<(HttpStatusCode, JToken?)> PostAsync(string url, string parameters, JObject body)
        {
            return SendAsync(HttpMethod.Post, url, parameters, new StringContent(body.ToString(), Encoding.UTF8, "application/json"));
        }

        protected Task<(HttpStatusCode, JToken?)> PutTextAsync(string url, string parameters, string content)
        {
            return SendAsync(HttpMethod.Put, url, parameters, new StringContent(content, Encoding.UTF8, "application/json"));
        }

        protected Task<(HttpStatusCode, JToken?)> PostFileAsync(string url, string parameters, string fileName)
        {
            // The whole file is read into memory, and no Content-Type header is set on the body.
            return SendAsync(HttpMethod.Post, url, parameters, new ByteArrayContent(File.ReadAllBytes(fileName)));
        }

        /// <summary>
        /// Tries the given values with one authenticated request, saving nothing. A server that
        /// can't be reached gives ServiceUnavailable.
        /// </summary>
        public async Task<(HttpStatusCode, string)> Login(string host, string port, bool useSSL, string user, string password)
        {
            try
            {
                using (var client = CreateClient(host, port, useSSL, user, password))
                {
                    // A one-item page keeps the reply small, because only the status matters for
                    // checking the credentials.
                    var response = await client.GetAsync("/api/1/Media/PLC/Events?PageSizeLimit=1&PageIndex=0").ConfigureAwait(false);
                    return (response.StatusCode, await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
            catch (Exception ex)
            {
                logger.Error("G-Core login failed: " + ex.Message);
                // Any exception, such as a failed connection or a bad host name in the Uri, is
                // reported as ServiceUnavailable with its message as the text.
                return (HttpStatusCode.ServiceUnavailable, ex.Message);
            }
        }
    }
}
