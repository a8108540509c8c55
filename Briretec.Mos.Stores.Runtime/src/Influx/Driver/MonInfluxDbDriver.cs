using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Stores.Runtime.Influx.Driver.LP;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver
{
    /// <summary>
    /// A client of the InfluxDB 1.x HTTP API: InfluxQL through /query, line protocol through /write
    /// in millisecond precision.
    /// </summary>
    public sealed class MonInfluxDbDriver : IDisposable
    {
        private readonly HttpClient _client;
        private readonly string _username;
        private readonly string _password;

        public MonInfluxDbDriver(string host, int port, bool useSsl, bool useCredentials, string username, string password,
            int requestTimeout, RemoteCertificateValidationCallback certificateValidation, string userAgent)
        {
            var handler = MonInfluxUtils.CreateSocketHandler();
            if (useSsl && certificateValidation != null)
            {
                handler.SslOptions.RemoteCertificateValidationCallback = certificateValidation;
            }

            _client = new HttpClient(handler)
            {
                BaseAddress = new UriBuilder(useSsl ? "https" : "http", host, port).Uri,
                Timeout = requestTimeout > 0 ? TimeSpan.FromMilliseconds(requestTimeout) : System.Threading.Timeout.InfiniteTimeSpan
            };

            if (!string.IsNullOrEmpty(userAgent))
            {
                _client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);
            }

            if (useCredentials)
            {
                _username = username ?? string.Empty;
                _password = password ?? string.Empty;
            }
        }

        /// <summary>
        /// Runs InfluxQL statements. A statement the server refuses throws with its message.
        /// </summary>
        public async Task<MonInfluxResponse> ExecuteQueryAsync(CancellationToken cancellationToken, StringBuilder query)
        {
            var form = new[] { new KeyValuePair<string, string>("q", query.ToString()) };

            using (var request = new HttpRequestMessage(HttpMethod.Post, "query") { Content = new FormUrlEncodedContent(form) })
            {
                AddCredentials(request);
                using (var response = await _client.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                    ThrowOnError(response, body);

                    // A refused statement comes back with status 200 and an error in its result.
                    var json = JObject.Parse(body);
                    if (json["error"] != null)
                    {
                        throw new HttpRequestException(json["error"].ToString());
                    }

                    if (json["results"] is JArray results)
                    {
                        foreach (var result in results)
                        {
                            if (result["error"] != null)
                            {
                                throw new HttpRequestException(result["error"].ToString());
                            }
                        }
                    }

                    return new MonInfluxResponse(new StringBuilder(body));
                }
            }
        }

        /// <summary>
        /// Writes the points of the message to the database and retention policy. The measurement
        /// is written in every line of the message.
        /// </summary>
        public async Task WritePointsAsync(CancellationToken cancellationToken, string database, string measurement, string retentionPolicy, MonLineProtocolMessage message)
        {
            var uri = "write?db=" + Uri.EscapeDataString(database ?? string.Empty) + "&precision=ms";
            if (!string.IsNullOrEmpty(retentionPolicy))
            {
                uri += "&rp=" + Uri.EscapeDataString(retentionPolicy);
            }

            using (var request = new HttpRequestMessage(HttpMethod.Post, uri)
                   {
                       Content = new StringContent(message.ToMessage().ToString(), Encoding.UTF8, "text/plain")
                   })
            {
                AddCredentials(request);
                using (var response = await _client.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                    ThrowOnError(response, body);
                }
            }
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        private void AddCredentials(HttpRequestMessage request)
        {
            if (_username == null) return;

            var token = Convert.ToBase64String(Encoding.UTF8.GetBytes(_username + ":" + _password));
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", token);
        }

        private static void ThrowOnError(HttpResponseMessage response, string body)
        {
            if (response.IsSuccessStatusCode) return;

            string message = body;
            try
            {
                message = JObject.Parse(body)["error"]?.ToString() ?? body;
            }
            catch (Newtonsoft.Json.JsonException)
            {
            }

            throw new HttpRequestException($"InfluxDB: {(int)response.StatusCode} {response.ReasonPhrase}: {message}", null, response.StatusCode);
        }
    }
}
