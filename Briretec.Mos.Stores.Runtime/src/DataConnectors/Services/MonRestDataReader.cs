using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using CsvHelper;
using CsvHelper.Configuration;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Reads the reply of a REST request: a JSON or XML reply is read by path (the address path
    /// selects the tokens, its value, status and timestamp paths are taken from each token), a CSV
    /// reply is read by rows and columns.
    /// </summary>
    public class MonRestDataReader<THandle> : MonColumnarDataReader<THandle>
    {
        private readonly IMonRestChannelPrototype _channel;
        private readonly IMonRestRequesterPrototype _prototype;
        private readonly HttpClient _httpClient;

        private JToken _json;
        private XDocument _xml;
        private List<Dictionary<string, string>> _rows;
        private int _rowIndex = -1;
        private IEnumerator<object> _tokens;

        public MonRestDataReader(IMonRestChannelPrototype channel, IMonRestRequesterPrototype prototype,
            IEnumerable<(IMonColumnarAddressPrototype Address, THandle Handle)> source, IEnumerable<string> keyNames, HttpClient httpClient)
            : base(source, keyNames)
        {
            _channel = channel ?? throw new ArgumentNullException(nameof(channel));
            _prototype = prototype ?? throw new ArgumentNullException(nameof(prototype));
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        }

        public override void Dispose()
        {
            _tokens?.Dispose();
            _httpClient.Dispose();
        }

        /// <summary>
        /// Sends the request: the query parameters of the template go to the URL, its headers to the
        /// request or its content, and the rendered text is the body of a POST or PUT.
        /// </summary>
        public override async Task<MonBeginReadResult> BeginReadAsync(IMonRuntimeDeviceBase owner, StringBuilder query,
            IEnumerable<IMonTemplateOutputParameter> outputParameters, CancellationToken cancellationToken)
        {
            var parameters = (outputParameters ?? Enumerable.Empty<IMonTemplateOutputParameter>())
                .OfType<MonRestTemplateOutputParameter>().ToList();

            var queryParameters = parameters.Where(x => !x.IsHeader).Select(x => (x.Name, Convert.ToString(x.Value, CultureInfo.InvariantCulture)));
            var url = MonUriUtils.BuildUri(_channel.Host, _channel.Port, _channel.UseSsl, _prototype.Endpoint, queryParameters);

            using (var request = new HttpRequestMessage(_prototype.HttpMethod.ToHttpMethod(), url))
            {
                if (_prototype.HttpMethod == MonRestRequestMethod.Post || _prototype.HttpMethod == MonRestRequestMethod.Put)
                {
                    request.Content = new StringContent(query?.ToString() ?? string.Empty, Encoding.UTF8);
                    request.Content.Headers.ContentType = null;
                }

                foreach (var header in parameters.Where(x => x.IsHeader))
                {
                    var value = Convert.ToString(header.Value, CultureInfo.InvariantCulture);
                    if (header.IsContent)
                    {
                        request.Content?.Headers.TryAddWithoutValidation(header.Name, value);
                    }
                    else
                    {
                        request.Headers.TryAddWithoutValidation(header.Name, value);
                    }
                }

                using (var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    var content = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                    owner.GetService<IMonHttpRequestDiagnosticService>().LastStatusCode.Value = (int) response.StatusCode;

                    try
                    {
                        response.EnsureSuccessStatusCode();
                    }
                    catch (HttpRequestException e)
                    {
                        MonInflux2XDriver.ThrowDetailedError(e, content);
                    }

                    Parse(content, response.Content.Headers.ContentType?.MediaType);
                }
            }

            return MonBeginReadResult.Success;
        }

        #region Columns (CSV)

        protected override bool? MoveNextRecord()
        {
            if (_rows == null) return false;
            _rowIndex++;
            return _rowIndex < _rows.Count;
        }

        protected override bool TryGetField(string fieldName, out object value)
        {
            if (_rows != null && _rowIndex >= 0 && _rowIndex < _rows.Count && fieldName != null &&
                _rows[_rowIndex].TryGetValue(fieldName, out var text))
            {
                value = text;
                return true;
            }

            value = null;
            return false;
        }

        public override bool TryGetString(string columnName, out string value)
        {
            var found = TryGetField(columnName, out var v);
            value = (string) v;
            return found;
        }

        public override bool TryGetLong(string columnName, out long? value)
        {
            value = null;
            if (!TryGetField(columnName, out var v)) return false;
            if (string.IsNullOrEmpty((string) v)) return true;
            if (!long.TryParse((string) v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) return false;
            value = l;
            return true;
        }

        public override bool TryGetBoolean(string columnName, out bool? value)
        {
            value = null;
            if (!TryGetField(columnName, out var v)) return false;
            if (string.IsNullOrEmpty((string) v)) return true;
            if (!bool.TryParse((string) v, out var b)) return false;
            value = b;
            return true;
        }

        #endregion

        #region Paths (JSON, XML) and values

        protected override void SelectTokensCore(IMonCommonPathDataAddress address)
        {
            _tokens?.Dispose();
            switch (CurrentStage)
            {
                case MonDataReaderStage.Json:
                    _tokens = (_json?.SelectTokens(address.Path) ?? Enumerable.Empty<JToken>()).Cast<object>().GetEnumerator();
                    break;
                case MonDataReaderStage.Xml:
                    _tokens = (_xml == null ? Enumerable.Empty<object>() : ((IEnumerable) _xml.XPathEvaluate(address.Path)).Cast<object>()).GetEnumerator();
                    break;
                default:
                    throw new InvalidOperationException("Tokens are selected in JSON or XML replies only");
            }
        }

        public override bool MoveNextToken()
        {
            return _tokens != null && _tokens.MoveNext();
        }

        public override bool TryGetValue(string path, MonDataType dataType, int sourceIndex, out object value)
        {
            return TryGetRaw(path, out value);
        }

        public override bool TryGetStatus(string path, out MonValueStatus? result)
        {
            try
            {
                if (TryGetRaw(path, out var raw))
                {
                    return ThrowOrParseStatus(raw, out result);
                }
            }
            catch
            {
                // A status that is no number is no status.
            }

            result = default;
            return false;
        }

        protected override bool GetUtcTimestampCore(string path, MonTimestampOptions options, out DateTime result)
        {
            if (TryGetRaw(path, out var raw))
            {
                return ThrowOrGetTimestamp(raw, options, out result);
            }

            result = MonDateTimeUtils.MinUtc;
            return false;
        }

        public override IEnumerable GetValues(string valuePath, MonStatusUsage statusUsage, string statusPath,
            MonTimestampUsage timestampUsage, string timestampPath)
        {
            while (MoveNextToken())
            {
                yield return TryGetRaw(valuePath, out var value) ? value : null;
            }
        }

        /// <summary>
        /// The value at the path: a column of the current row (CSV), or the path taken from the
        /// current token (JSON, XML); an empty path takes the token itself.
        /// </summary>
        private bool TryGetRaw(string path, out object value)
        {
            value = null;
            switch (CurrentStage)
            {
                case MonDataReaderStage.Columnar:
                    return TryGetField(path, out value);
                case MonDataReaderStage.Json:
                {
                    if (!(_tokens?.Current is JToken token)) return false;
                    var selected = string.IsNullOrEmpty(path) ? token : token.SelectToken(path);
                    if (selected == null) return false;
                    value = selected is JValue jv ? jv.Value : selected.ToString(Newtonsoft.Json.Formatting.None);
                    return true;
                }
                case MonDataReaderStage.Xml:
                {
                    var current = _tokens?.Current;
                    if (current == null) return false;
                    if (string.IsNullOrEmpty(path))
                    {
                        value = GetText(current);
                        return value != null;
                    }

                    if (!(current is XNode node)) return false;
                    var evaluated = node.XPathEvaluate(path);
                    value = evaluated is IEnumerable items && !(evaluated is string)
                        ? items.Cast<object>().Select(GetText).FirstOrDefault()
                        : Convert.ToString(evaluated, CultureInfo.InvariantCulture);
                    return value != null;
                }
                default:
                    return false;
            }
        }

        private static string GetText(object item)
        {
            switch (item)
            {
                case XElement element:
                    return element.Value;
                case XAttribute attribute:
                    return attribute.Value;
                case XText text:
                    return text.Value;
                default:
                    return item?.ToString();
            }
        }

        #endregion

        /// <summary>
        /// The reply is read by its media type; without one it is tried as JSON, then XML, then CSV.
        /// </summary>
        private void Parse(string content, string mediaType)
        {
            var contentType = GetContentType(mediaType);
            content ??= string.Empty;

            if (contentType == MonRestContentType.Unknown)
            {
                var trimmed = content.TrimStart();
                contentType = trimmed.StartsWith("{") || trimmed.StartsWith("[")
                    ? MonRestContentType.Json
                    : trimmed.StartsWith("<") ? MonRestContentType.Xml : MonRestContentType.Csv;
            }

            switch (contentType)
            {
                case MonRestContentType.Json:
                    _json = JToken.Parse(content);
                    break;
                case MonRestContentType.Xml:
                    _xml = XDocument.Parse(content);
                    break;
                default:
                    _rows = ReadCsv(content);
                    break;
            }
        }

        private static MonRestContentType GetContentType(string mediaType)
        {
            if (string.IsNullOrEmpty(mediaType)) return MonRestContentType.Unknown;
            if (mediaType.Contains("json", StringComparison.OrdinalIgnoreCase)) return MonRestContentType.Json;
            if (mediaType.Contains("xml", StringComparison.OrdinalIgnoreCase)) return MonRestContentType.Xml;
            if (mediaType.Contains("csv", StringComparison.OrdinalIgnoreCase)) return MonRestContentType.Csv;
            return MonRestContentType.Unknown;
        }

        private static List<Dictionary<string, string>> ReadCsv(string content)
        {
            var rows = new List<Dictionary<string, string>>();
            using (var csv = new CsvReader(new StringReader(content), new CsvConfiguration(CultureInfo.InvariantCulture)))
            {
                if (!csv.Read() || !csv.ReadHeader()) return rows;
                var header = csv.HeaderRecord;
                while (csv.Read())
                {
                    var row = new Dictionary<string, string>(StringComparer.Ordinal);
                    for (var i = 0; i < header.Length; i++)
                    {
                        row[header[i]] = csv.GetField(i);
                    }

                    rows.Add(row);
                }
            }

            return rows;
        }
    }
}
