/*
 * Runs a Flux query against an InfluxDB 2.x HTTP endpoint and exposes the returned annotated-CSV
 * tables as rows for the base MonDataReader. BeginReadAsync must run first: it posts the query,
 * records the HTTP status and parses the response into _tables. GetDataRowsCore then walks each
 * table and record. It sets _columns, _currentRecord and _groupByColumnNames as shared state,
 * fills the per-address cache through SetupCache, and yields one row at a time. The matching and
 * TryGet methods read that shared state and work only while a row is being yielded, because the
 * state is cleared afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CsvHelper;
using CsvHelper.Configuration;
using InfluxDB.Client;
using InfluxDB.Client.Api.Domain;
using InfluxDB.Client.Core.Flux;
using InfluxDB.Client.Core.Flux.Domain;
using InfluxDB.Client.Core.Flux.Serialization;
using MoreLinq;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// MonInflux2XDataReader
    /// </summary>
    /// <typeparam name="THandle">パス取得に使用するヒント オブジェクトの型</typeparam>
    public class MonInflux2XDataReader<THandle> : MonDataReader<THandle>
    {
        #region Nested Types

        /// <summary>
        /// Per-address cache of how the current table relates to one source address; a null
        /// property means the answer is not decided yet and SetupCache fills it in.
        /// </summary>
        private class MonColumnSetCheckResult
        {
            public MonColumnSetCheckResult(MonColumnSet columnSet)
            {
                ColumnSet = columnSet;
            }

            #region Values

            /// <summary>
            /// Null until SetupCache computes it; an explicit false makes IsMatchAddressCore reject
            /// the address outright.
            /// </summary>
            public bool? EqualColumns { get; set; }
            public MonInfluxFieldAccess? FieldAccess { get; set; }
            public MonColumnSet ColumnSet { get; }

            #endregion

            #region Methods

            /// <summary>
            /// Called at the start of every table so both answers are worked out again against the
            /// new columns; ColumnSet is kept.
            /// </summary>
            public void Reset()
            {
                EqualColumns = default;
                FieldAccess = default;
            }

            #endregion
        }

        /// <summary>
        /// 値検索パターン
        /// </summary>
        private enum MonInfluxFieldAccess
        {
            /// <summary>
            /// Field は無修飾。アドレスに応じた Attr から取得できる。
            /// </summary>
            Column,

            /// <summary>
            /// Field は無修飾。Value Attr から取得できる。
            /// </summary>
            Value,

            /// <summary>
            /// Field は修飾されているが空。_field の値をチェックして、Field から取得できる。
            /// </summary>
            CheckFieldBefore,

            /// <summary>
            /// Field は修飾。パスと _field が一致しなければ取得できない。
            /// </summary>
            Unavailable
        }

        #endregion

        #region Variables

        /// <summary>
        /// Whether every column in the first cache entry's column set is a group-key column of the
        /// current table; null outside row enumeration, which CheckYieldState treats as no row
        /// having been yielded.
        /// </summary>
        private bool? _groupByColumnNames;
        private IEnumerable<FluxTable> _tables;
        private FluxRecord _currentRecord;
        /// <summary>
        /// One entry per source address, in source order, so an index from
        /// MoreEnumerable.Index(Source) selects the matching entry.
        /// </summary>
        private readonly MonColumnSetCheckResult[] _resultCache;
        private readonly IMonDatabaseChannelPrototype _channel;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Maps each column label of the current table to its group-key flag and its position in
        /// FluxRecord.Row; keys compare ordinally, so labels are case-sensitive.
        /// </summary>
        private Dictionary<string, (bool Group, int Index)> _columns;

        #endregion

        public MonInflux2XDataReader(IMonDatabaseChannelPrototype channel, IEnumerable<(IMonColumnarAddressPrototype Address, THandle Handle)> source, HttpClient httpClient)
            : base(source)
        {
            _channel = channel ?? throw new ArgumentNullException(nameof(channel));
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));

            // Source is enumerated twice here, once for the count and once for the indexes; both
            // passes must yield the same order for the cache entries to line up with the
            // addresses.
            _resultCache = new MonColumnSetCheckResult[source.Count()];
            foreach (var (index, (address, _)) in MoreEnumerable.Index(source))
                _resultCache[index] = new MonColumnSetCheckResult(address.ColumnSet);
        }

        public override void Dispose()
        {
        }

        #region Common Column

        protected override bool IsMatchAddressCore(int index, IMonColumnarAddressPrototype address, THandle handle)
        {
            CheckYieldState();

            var check = _resultCache[index];
            // Only an explicit false rejects here; a null falls through to the field check.
            if (check.EqualColumns == false)
                return false;

            switch (check.FieldAccess)
            {
                case MonInfluxFieldAccess.Column:
                case MonInfluxFieldAccess.Value:
                    return true;

                // Field は修飾されているが空。_field の値をチェックして、
                // 現在処理している Field が、アドレスの Field 修飾名と等しい場合のみ True。
                case MonInfluxFieldAccess.CheckFieldBefore:
                    // GetField reads the current record's _field column, which changes from row to
                    // row in this case.
                    var field = _currentRecord.GetField();
                    return address.FieldName.Equals(field, StringComparison.Ordinal);

                case MonInfluxFieldAccess.Unavailable:
                    return false;

                // Also reached when FieldAccess is still null, meaning SetupCache has not run for
                // this index in the current table.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override bool TryGetString(string columnName, out string value)
        {
            CheckYieldState();

            try
            {
                // An unknown label returns false, while a null cell returns true with a null
                // value, so callers can tell a missing column from an empty one; conversion errors
                // are swallowed and also give false.
                if (_columns.TryGetValue(columnName, out var c))
                {
                    var v = _currentRecord.Row[c.Index];

                    if (v == null)
                    {
                        value = default;
                        return true;
                    }

                    // Convert.ToString formats with the current culture, so a double 1.5 can read
                    // "1,5" under some locales.
                    value = Convert.ToString(v);
                    return true;
                }
            }
            catch
            {
                // ignored
            }

            value = default;
            return false;
        }

        public override bool TryGetLong(string columnName, out long? value)
        {
            CheckYieldState();

            try
            {
                if (_columns.TryGetValue(columnName, out var c))
                {
                    var v = _currentRecord.Row[c.Index];

                    if (v == null)
                    {
                        value = default;
                        return true;
                    }

                    // Convert.ToInt64 rounds floating values to the nearest even number, so 2.5
                    // becomes 2 and 3.5 becomes 4; a non-numeric string throws and the method
                    // returns false.
                    value = Convert.ToInt64(v);
                    return true;
                }
            }
            catch
            {
                // ignored
            }

            value = default;
            return false;
        }

        public override bool TryGetBoolean(string columnName, out bool? value)
        {
            CheckYieldState();

            // Unlike the sibling methods, only the cell read and the conversion are inside the
            // try; the label lookup is not.
            if (_columns.TryGetValue(columnName, out var c))
            {
                try
                {
                    var v = _currentRecord.Row[c.Index];

                    if (v == null)
                    {
                        value = default;
                        return true;
                    }

                    value = Convert.ToBoolean(v);
                    return true;
                }
                catch
                {
                    // ignored
                }
            }

            value = default;
            return false;
        }

        public override bool TryGetStatus(string path, out MonValueStatus? result)
        {
            CheckYieldState();

            try
            {
                // The raw cell is passed to ThrowOrParseStatus; any exception it raises is
                // swallowed and reported as false.
                if (_columns.TryGetValue(path, out var c))
                    return ThrowOrParseStatus(_currentRecord.Row[c.Index], out result);
            }
            catch
            {
                // ignored
            }

            result = default;
            return false;
        }

        #endregion

        #region OLD

        public override bool TryGetValue(string path, MonDataType dataType, int sourceIndex, out object value)
        {
            // Unlike the TryGet methods, this does not call CheckYieldState and needs FieldAccess
            // already set for sourceIndex; path is used only in the Column case, as a key into the
            // record's Values.
            var resultCheck = _resultCache[sourceIndex];
            switch (resultCheck.FieldAccess!.Value)
            {
                case MonInfluxFieldAccess.Column:
                    value = _currentRecord.Values[path];
                    return true;

                case MonInfluxFieldAccess.CheckFieldBefore:
                case MonInfluxFieldAccess.Value:
                    // Both cases read the record's _value column; for CheckFieldBefore, the _field
                    // comparison happens in IsMatchAddressCore.
                    value = _currentRecord.GetValue();
                    return true;

                // Unavailable lands here and throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override bool GetUtcTimestampCore(string path, MonTimestampOptions options, out DateTime result)
        {
            CheckYieldState();

            // The timestamp always comes from the record's _time column, and path and options are
            // not consulted; a missing _time gives MonDateTimeUtils.MinUtc and false.
            var dt = _currentRecord.GetTimeInDateTime();
            if (dt != null)
            {
                result = dt.Value;
                return true;
            }

            result = MonDateTimeUtils.MinUtc;
            return false;
        }

        protected override IEnumerable<MonReaderDataRow> GetDataRowsCore(CancellationToken cancellationToken)
        {
            foreach (var table in _tables)
            {
                try
                {
                    // Rebuilt for each table because each Flux table can carry different columns;
                    // ToDictionary throws on a duplicate label.
                    _columns = table.Columns
                        .ToDictionary(x => x.Label, x => (x.Group, x.Index), StringComparer.Ordinal);

                    // 初期化
                    foreach (var check in _resultCache)
                    {
                        // Only the first cache entry sets the flag, since it is no longer null
                        // after that; a null column set gives true. Example: for column set {host,
                        // region} with both as group keys the flag is true, so EqualColumns is
                        // computed once per table rather than once per row.
                        if (_groupByColumnNames == null)
                            _groupByColumnNames = check.ColumnSet?.Columns.All(x => _columns.TryGetValue(x.Name, out var c) && c.Group) ?? true;

                        check.Reset();
                    }

                    // Row numbers restart at zero for each table.
                    var rowIndex = 0;
                    foreach (var record in table.Records)
                    {
                        _currentRecord = record;

                        // The cache is refreshed before the yield, so matching and value reads for
                        // this row see answers for the current record.
                        foreach (var (index, (address, _)) in MoreEnumerable.Index(Source))
                            SetupCache(index, address);

                        yield return new MonReaderDataRow(rowIndex);
                        rowIndex++;
                    }
                }
                finally
                {
                    // 状態のクリア
                    _columns = null;
                    // The finally also runs when the consumer stops enumerating early, so no stale
                    // record or column map stays readable after the loop.
                    _currentRecord = null;
                    _groupByColumnNames = null;
                }
            }
        }

        protected override void SelectTokensCore(IMonCommonPathDataAddress address)
        {
            throw new NotSupportedException();
        }

        public override bool MoveNextToken()
        {
            throw new NotSupportedException();
        }

        #endregion

        public override IEnumerable GetValues(
            string valuePath, MonStatusUsage statusUsage, string statusPath, MonTimestampUsage timestampUsage, string timestampPath)
        {
            yield return 1;
        }

        /// <summary>
        /// レコードを取得するクエリを実行する。
        /// </summary>
        /// <param name="owner">Enabled 中の Briretec デバイス オブジェクト。</param>
        /// <param name="queryText">クエリ テキスト</param>
        /// <param name="outputParameters">関与している出力 Template のパラメータ</param>
        /// <param name="cancellationToken"></param>
        /// <returns>クエリ結果について。</returns>
        public override async Task<MonBeginReadResult> BeginReadAsync(
            IMonRuntimeDeviceBase owner, StringBuilder queryText, IEnumerable<IMonTemplateOutputParameter> outputParameters, CancellationToken cancellationToken)
        {
            // The query uses the client library's default dialect, and the response is parsed
            // below as annotated CSV.
            var request = new Query(null, queryText.ToString(), Query.TypeEnum.Flux, null,
                QueryApi.Dialect);

            var req1 = request.ToJson();

            using (var data = new StringContent(req1, Encoding.UTF8, "application/json"))
            {
                var queryParam = new List<(string Name, string Value)>();
                // Database is sent as the org query parameter and is left out when blank.
                if (!string.IsNullOrWhiteSpace(_channel.Database))
                    queryParam.Add(("org", _channel.Database));

                string csv = null;
                var url = MonUriUtils.BuildUri(_channel.Host, _channel.Port, _channel.UseSsl, "/api/v2/query", queryParam);
                using (var response = await _httpClient.PostAsync(url, data, cancellationToken).ConfigureAwait(false))
                {
                    // The body is read before the status check so that an error response's text
                    // can be passed to ThrowDetailedError.
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    try
                    {
                        // The status code is recorded before EnsureSuccessStatusCode, so the
                        // diagnostic service also sees the code of failed requests.
                        owner.GetService<IMonHttpRequestDiagnosticService>().LastStatusCode.Value = (int)response.StatusCode;

                        response.EnsureSuccessStatusCode();
                        csv = content;
                    }
                    catch (HttpRequestException e)
                    {
                        MonInflux2XDriver.ThrowDetailedError(e, content);
                    }
                }

                // ReSharper disable once PossibleInvalidOperationException
                _tables = new AnnotatedCsvParser()
                    .Parse(csv);
            }

            // Success is reported once parsing finishes; the rows are produced later by
            // GetDataRowsCore over _tables.
            return MonBeginReadResult.Success;
        }

        #region Implemented

        /// <summary>
        /// 前処理が完了しているか確認する
        /// </summary>
        private void CheckYieldState()
        {
            // All three are set only inside GetDataRowsCore's loop and are cleared in its finally,
            // so this catches calls made outside an active row.
            if (_columns == null || _currentRecord == null || _groupByColumnNames == null)
                throw new InvalidOperationException("Yield any row before using this method");
        }

        private void SetupCache(int index, IMonColumnarAddressPrototype address)
        {
            CheckYieldState();

            var check = _resultCache[index];
            // When the column set is not entirely group keys, its values can differ between rows,
            // so EqualColumns is recomputed on every row; otherwise the first row's answer is kept
            // for the whole table.
            if (_groupByColumnNames == false || check.EqualColumns == null)
                check.EqualColumns = EqualColumns(address.ColumnSet, this);

            // FieldAccess is decided once per table, from its first record, and is kept until the
            // next Reset.
            if (check.FieldAccess == null)
            {
                // Address の Field が Label に存在する。
                if (_columns.ContainsKey(address.FieldName))
                {
                    // The field exists as its own column, so the value is read by the column name.
                    check.FieldAccess = MonInfluxFieldAccess.Column;
                }
                else
                {
                    // Address の Field が空であり、"_value" と "_field" が存在する。
                    if (!address.Qualifier.HasFlag(MonConnectorAddressQualifier.Tag) && _columns.ContainsKey("_value") && _columns.TryGetValue("_field", out var fieldColumn))
                    {
                        // A group-key _field is constant across the table, so one comparison
                        // against the first record decides Value or Unavailable for all of its
                        // rows.
                        if (fieldColumn.Group)
                        {
                            // _field とアドレスの Field が等しい。
                            var currentFieldName = _currentRecord.GetField();
                            if (address.FieldName.Equals(currentFieldName, StringComparison.Ordinal))
                                check.FieldAccess = MonInfluxFieldAccess.Value;
                            else
                                check.FieldAccess = MonInfluxFieldAccess.Unavailable;
                        }

                        // ValueOnly でのクエリ
                        // * アドレスの修飾無し。最初の _field の値だけ確認して Value を取得できるため、一回チェックするだけ。
                        else
                        {
                            // Here _field varies per row, so the comparison is deferred to
                            // IsMatchAddressCore and repeated for every record.
                            check.FieldAccess = MonInfluxFieldAccess.CheckFieldBefore;
                        }
                    }
                    else
                    {
                        // Tag-qualified addresses, and tables without both _value and _field,
                        // cannot supply this field.
                        check.FieldAccess = MonInfluxFieldAccess.Unavailable;
                    }
                }
            }
        }

        #endregion
    }
}
