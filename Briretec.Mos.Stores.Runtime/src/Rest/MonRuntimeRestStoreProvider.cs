using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Rest;
using Briretec.Mos.Stores.Rest.Runtime;
using Briretec.Mos.Stores.Runtime.Common;
using Briretec.Mos.Stores.Runtime.Rest.Controllers;
using Jurassic;

namespace Briretec.Mos.Stores.Runtime.Rest
{
    /// <summary>
    /// Runtime of a REST store: for each block of samples the message script builds a request
    /// message from the data context (the series with their samples and the secret string), and
    /// the message is sent to the URL with the store's method and headers.
    /// </summary>
    public sealed class MonRuntimeRestStoreProvider :
        MonRuntimeSslStore<MonRestStoreProvider, MonRestStoreProviderPrototype, MonRestStoreController, IMonStoreAddressPrototype, MonRestStoreControllerKey>,
        IMonRuntimeRestStoreProvider
    {
        private readonly MonRuntimeSimpleDesignProperty _url;
        private readonly MonRuntimeSimpleDesignProperty _httpMethod;
        private readonly MonRuntimeSimpleDesignProperty _messageScript;
        private readonly MonRuntimeSimpleDesignProperty _userAgent;
        private readonly MonRuntimeRestHeadersProperty _httpHeader;
        private readonly MonRuntimeRestSecretStringProperty _secretString;

        public MonRuntimeRestStoreProvider(MonRestStoreProvider creator) : base(creator)
        {
            _url = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => x.Url));
            _httpMethod = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => x.HttpMethod));
            _messageScript = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => x.MessageScript));
            _userAgent = this.CreateDesignPropertyProjection(MonLambdaUtils.GetPropertyInfo(creator, x => x.UserAgent));
            _httpHeader = new MonRuntimeRestHeadersProperty(this);
            _secretString = new MonRuntimeRestSecretStringProperty(this);
        }

        /// <summary>
        /// The REST store provider that created this runtime.
        /// </summary>
        public new MonRestStoreProvider GetCreator() => (MonRestStoreProvider) base.GetCreator();

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);
            properties.Add(_url);
            properties.Add(_httpMethod);
            properties.Add(_httpHeader);
            properties.Add(_messageScript);
            properties.Add(_userAgent);
            properties.Add(_secretString);
        }

        protected override void UpdateSnapshotCore(MonRestStoreProvider creator, MonRestStoreProviderPrototype prevPrototype, MonRestStoreProviderPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
            _url.UpdateValue(curPrototype.Url);
            _httpMethod.UpdateValue(curPrototype.HttpMethod);
            _messageScript.UpdateValue(curPrototype.MessageScript);
            _userAgent.UpdateValue(curPrototype.UserAgent);
            _httpHeader.UpdateValue(curPrototype.HttpHeader);
            _secretString.UpdateValue(curPrototype.SecretString);
        }

        protected override MonRestStoreController CreateDispatcherCore(MonRuntimeTimeSeries timeSeries, IMonStoreAddressPrototype storeAddress)
        {
            return new MonRestStoreController(this, timeSeries, storeAddress);
        }

        /// <summary>
        /// The store keeps no metadata: every new series is ready at once.
        /// </summary>
        protected override Task<MonPrepareResult> PrepareStoreCoreAsync(CancellationToken cancellationToken, MonRestStoreProviderPrototype prototype, MonRestStoreController[] newDispatchers, int blockIndex)
        {
            var keys = newDispatchers.Select(x => new MonRestStoreControllerKey()).ToList();
            return Task.FromResult(new MonPrepareResult(keys));
        }

        protected override async Task WriteDataCoreAsync(CancellationToken cancellationToken, MonRestStoreProviderPrototype prototype, Tuple<MonRestStoreController, MonSingleValueDataPoint[]>[] data, int blockIndex)
        {
            var message = CreateMessage(prototype, data);

            using (var handler = new SocketsHttpHandler())
            {
                if (prototype.UseSsl)
                {
                    handler.SslOptions.RemoteCertificateValidationCallback = ServerCertificateValidationCallback;
                }

                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(prototype.RequestTimeout) })
                using (var request = new HttpRequestMessage(prototype.HttpMethod == MonHttpMethodType.Put ? HttpMethod.Put : HttpMethod.Post, prototype.Url))
                {
                    request.Content = new StringContent(message.Body ?? string.Empty, Encoding.UTF8);
                    request.Content.Headers.ContentType = null;

                    if (!string.IsNullOrEmpty(prototype.UserAgent))
                    {
                        request.Headers.TryAddWithoutValidation("User-Agent", prototype.UserAgent);
                    }

                    if (prototype.UseCredentials)
                    {
                        var token = Convert.ToBase64String(Encoding.UTF8.GetBytes(prototype.Username + ":" + prototype.Password));
                        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", token);
                    }

                    // The headers of the store first, then the ones the script set, which win.
                    if (prototype.HttpHeader != null)
                    {
                        foreach (var header in prototype.HttpHeader)
                        {
                            AddHeader(request, header.Key, header.Value);
                        }
                    }

                    foreach (var header in message.Headers.UnderlyingPairs())
                    {
                        AddHeader(request, header.Key, header.Value);
                    }

                    using (var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            var content = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                            throw new MonHttpRestException($"{(int) response.StatusCode} {response.ReasonPhrase}: {content}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the message script over the data context of the block; the script returns the
        /// message to send.
        /// </summary>
        private MonJurassicRestRequestMessageInstance CreateMessage(MonRestStoreProviderPrototype prototype, Tuple<MonRestStoreController, MonSingleValueDataPoint[]>[] data)
        {
            var engine = new ScriptEngine();
            engine.SetGlobalValue(MonJurassicRestRequestMessageInstance.REFERENCE_NAME, new MonJurassicRestRequestMessageConstructor(engine));

            var dataContext = new MonJurassicDataContextInstance(engine);
            dataContext.FillSeries(prototype.SecretString, data);
            engine.SetGlobalValue("dataContext", dataContext);

            // The script ends with a return statement, so it runs as the body of a function.
            var result = engine.Evaluate("(function () {\n" + prototype.MessageScript + "\n})()");
            if (result is MonJurassicRestRequestMessageInstance message)
            {
                return message;
            }

            throw new MonHttpRestException("The message script must return a RestRequestMessage.");
        }

        private static void AddHeader(HttpRequestMessage request, string name, string value)
        {
            request.Headers.Remove(name);
            if (!request.Headers.TryAddWithoutValidation(name, value))
            {
                request.Content.Headers.Remove(name);
                request.Content.Headers.TryAddWithoutValidation(name, value);
            }
        }
    }
}
