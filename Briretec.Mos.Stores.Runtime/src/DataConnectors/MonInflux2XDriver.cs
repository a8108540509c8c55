/*
 * Talks to an InfluxDB 2.x server over its HTTP API. Both operations read the channel settings
 * from the owner and build an HttpClient on the shared socket handler, sending the channel
 * password as a Token authorization header. Reads hand the client to MonInflux2XDataReader with a
 * CSV Accept header; writes post the command text to the write endpoint. A failed write raises
 * InvalidOperationException carrying the server's response body. The static client helper is also
 * used by the REST driver.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public class MonInflux2XDriver : MonDbConnectorDriverBase
    {
        /// <summary>
        /// Shared by every client this driver creates. Clients are built with disposeHandler false,
        /// so disposing a client leaves the handler and its pooled connections alive.
        /// </summary>
        private readonly SocketsHttpHandler _socketHandler;
        public const string QueryEndpoint = "/api/v2/query";
        public const string WriteEndpoint = "/api/v2/write";

        public MonInflux2XDriver(IMonRuntimeDeviceBase owner, SocketsHttpHandler socketHandler)
            : base(owner)
        {
            _socketHandler = socketHandler;
        }

        public override IMonDataReader<THandle> GetReader<THandle>(IMonAbstractRequesterPrototype prototype,
            IEnumerable<(IMonColumnarAddressPrototype Address, THandle Handle)> source,
            IEnumerable<string> keyNames,
            IEnumerable<string> fieldNames,
            int timeoutMillis)
        {
            var channel = Owner.Gcs.ChannelPrototype<IMonDatabaseChannelPrototype>();

            // The password doubles as the API token: a password p is sent as "Authorization: Token
            // p". Passing null adds no User-Agent header.
            var http = CreateHttpClient(
                timeoutMillis, null, "Token " + channel.Password, "application/csv",
                _socketHandler);

            return new MonInflux2XDataReader<THandle>(channel, source, http);
        }

        public override async Task WriteDataAsync(
            MonQueryOptionsBase options,
            StringBuilder commandText,
            IEnumerable<IMonTemplateOutputParameter> outputParameters,
            int timeoutMillis,
            CancellationToken cancellationToken)
        {
            var channel = Owner.Gcs.ChannelPrototype<IMonDatabaseChannelPrototype>();

            var http = CreateHttpClient(
                timeoutMillis, null, "Token " + channel.Password, "application/json",
                _socketHandler);
            // The command text goes out unchanged as a UTF-8 text/plain body.
            var body = commandText.ToString();
            using (var data = new StringContent(body, Encoding.UTF8, "text/plain"))
            {
                var queryParameters = new List<(string Key, string Value)>();
                // Options must be MonSqlQueryOptions, or this cast throws InvalidCastException;
                // its Schema names the target bucket.
                var sqlOptions = (MonSqlQueryOptions) options;
                queryParameters.Add(("bucket", sqlOptions.Schema));
                // Timestamps in the body are read as milliseconds.
                queryParameters.Add(("precision", "ms"));
                // The org parameter is left out when the channel's Database is null, empty or
                // whitespace.
                if (!string.IsNullOrWhiteSpace(channel.Database))
                {
                    queryParameters.Add(("org", channel.Database));
                }

                var writeUrl =
                    MonUriUtils.BuildUri(channel.Host, channel.Port, channel.UseSsl, WriteEndpoint, queryParameters);
                using (var response =
                    await http.PostAsync(writeUrl, data, cancellationToken).ConfigureAwait(false)
                )
                {
                    // The body is read before the status check so that the text of an error
                    // response can go into the exception.
                    var responseBody =
                        await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    try
                    {
                        response.EnsureSuccessStatusCode();
                    }
                    catch (HttpRequestException httpEx)
                    {
                        // ThrowDetailedError always throws, so a non-success status never lets
                        // this method complete normally.
                        ThrowDetailedError(httpEx, responseBody);
                    }
                }
            }
        }

        /// <summary>
        /// Builds "&lt;exception message&gt; Response body: &lt;body&gt;"; a null body adds nothing
        /// after the label.
        /// </summary>
        public static StringBuilder GetMessageWithDetails(
            HttpRequestException hre, string body)
        {
            var r = new StringBuilder();
            r.Append(hre.Message);
            r.Append(" Response body: ");
            r.Append(body);
            return r;
        }

        public static void ThrowDetailedError(
            HttpRequestException error, string body)
        {
            throw new InvalidOperationException(GetMessageWithDetails(error, body).ToString(), error);
        }

        public static HttpClient CreateHttpClient(
            int timeout, string userAgent, string authHeader, string acceptHeader,
            SocketsHttpHandler socketsHandler)
        {
            // Timeout is in milliseconds, e.g. 30000 gives 30 seconds. HttpClient rejects zero,
            // and negative values other than infinite, with ArgumentOutOfRangeException.
            var r = new HttpClient(socketsHandler, disposeHandler: false) {Timeout = TimeSpan.FromMilliseconds(timeout)};
            // Each header is added only when its argument is non-null, so callers pass null to
            // leave it out.
            if (userAgent != null)
            {
                r.DefaultRequestHeaders.Add("User-Agent", userAgent);
            }

            if (authHeader != null)
            {
                r.DefaultRequestHeaders.Add("Authorization", authHeader);
            }

            if (acceptHeader != null)
            {
                r.DefaultRequestHeaders.Add("Accept", acceptHeader);
            }

            return r;
        }
    }
}
