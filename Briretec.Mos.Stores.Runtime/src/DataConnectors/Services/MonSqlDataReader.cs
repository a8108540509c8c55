/*
 * Reads tabular query results from a SQL database through a driver-created ADO.NET connection,
 * command and data reader, and exposes each current row's columns to the columnar reader base by
 * column name. BeginReadAsync must run first: it opens the connection, binds any output parameters
 * and executes the query, storing the three objects in fields that every other member reads. The
 * base then advances rows with MoveNextRecord and pulls values with the TryGet methods. Each of
 * those resolves an ordinal, fetches a typed value through GetFieldValueWithRespect and converts
 * it, turning any exception into a false result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// The three ADO.NET fields stay null until BeginReadAsync assigns them, so row and field
    /// access before that call has nothing to read from.
    /// </summary>
    public class MonSqlDataReader<THandle> : MonColumnarDataReader<THandle>
    {
        #region Variables

        private readonly int _timeoutMillis;
        private readonly IMonDatabaseChannelPrototype _channel;
        private readonly IMonStandardSqlDriver _driver;

        private DbConnection _connection;
        private DbCommand    _command;
        private DbDataReader _reader;

        #endregion
        #region Constructors

        /// <summary>
        /// The timeout is passed unchanged to the driver when the command is built, and the column
        /// names go to the base reader. A null channel or driver is rejected here rather than
        /// failing later inside BeginReadAsync.
        /// </summary>
        public MonSqlDataReader(IEnumerable<(IMonColumnarAddressPrototype, THandle)> source, int timeoutMillis, IEnumerable<string> columnNames,
            IMonDatabaseChannelPrototype channel, IMonStandardSqlDriver driver)
            : base(source, columnNames)
        {
            _timeoutMillis = timeoutMillis;
            _channel = channel ?? throw new ArgumentNullException(nameof(channel));
            _driver = driver ?? throw new ArgumentNullException(nameof(driver));
        }

        #endregion

        #region Methods

        #region Implementation of IDisposable

        /// <summary>
        /// Disposes in reverse order of creation: reader, then command, then connection. The
        /// null-conditional calls let a reader that never started, or failed part way through
        /// BeginReadAsync, be disposed without error.
        /// </summary>
        public override void Dispose()
        {
            _reader?.Dispose();
            _command?.Dispose();
            _connection?.Dispose();
        }

        #endregion

        /// <summary>
        /// Returns false once the result set has no more rows. Calling it before BeginReadAsync
        /// throws, because the reader field is still null.
        /// </summary>
        protected override bool? MoveNextRecord()
            => _reader.Read();


        /// <summary>
        /// Picks the typed getter that matches the provider's reported column type and returns the
        /// value boxed, so an INT column gives a boxed int rather than a provider-specific object.
        /// Types not in the list fall back to GetFieldValue&lt;object&gt;. With checkNull set, a
        /// database NULL becomes a C# null before any typed getter is tried.
        /// </summary>
        public static object GetFieldValueWithRespect(DbDataReader reader, int ordinal, bool checkNull)
        {
            if (checkNull && reader.IsDBNull(ordinal))
            {
                return null;
            }

            var type = reader.GetFieldType(ordinal);
            if (type == typeof(int) || type == typeof(int?))
            {
                return reader.GetInt32(ordinal);
            }

            if (type == typeof(long) || type == typeof(long?))
            {
                return reader.GetInt64(ordinal);
            }

            if (type == typeof(short) || type == typeof(short?))
            {
                return reader.GetInt16(ordinal);
            }

            if (type == typeof(byte) || type == typeof(byte?))
            {
                return reader.GetByte(ordinal);
            }

            if (type == typeof(string))
            {
                return reader.GetString(ordinal);
            }

            if (type == typeof(bool) || type == typeof(bool?))
            {
                return reader.GetBoolean(ordinal);
            }

            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                return reader.GetDateTime(ordinal);
            }

            if (type == typeof(float) || type == typeof(float?))
            {
                return reader.GetFloat(ordinal);
            }

            if (type == typeof(double) || type == typeof(double?))
            {
                return reader.GetDouble(ordinal);
            }

            if (type == typeof(decimal) || type == typeof(decimal?))
            {
                return reader.GetDecimal(ordinal);
            }

            return reader.GetFieldValue<object>(ordinal);
        }

        /// <summary>
        /// The same pattern runs through all the lookups below. The -1 check and the catch both end
        /// in false with a null or default output, which covers an unknown column, a reader that
        /// has not started and a failed read.
        /// </summary>
        protected override bool TryGetField(string fieldName, out object value)
        {
            try
            {
                var ordinal = _reader.GetOrdinal(fieldName);
                if (ordinal == -1)
                {
                    value = null;
                    return false;
                }

                value = GetFieldValueWithRespect(_reader, ordinal, true);
                return true;
            }
            catch
            {
                value = null;
                return false;
            }
        }

        /// <summary>
        /// A database NULL returns true with a null value, so callers can tell an empty field from
        /// a missing column, which returns false.
        /// </summary>
        public override bool TryGetString(string columnName, out string value)
        {
            try
            {
                var ordinal = _reader.GetOrdinal(columnName);
                if (ordinal == -1)
                {
                    value = null;
                    return false;
                }

                var resultValue = GetFieldValueWithRespect(_reader, ordinal, true);
                if (resultValue == null)
                {
                    value = null;
                    return true;
                }

                value = Convert.ToString(resultValue);
                return true;
            }
            catch
            {
                value = null;
                return false;
            }
        }

        /// <summary>
        /// Convert.ToInt64 rounds fractional values to even, so a double 3.7 gives 4 and 2.5 gives
        /// 2. A string such as "abc" throws a FormatException, which is caught and reported as
        /// false.
        /// </summary>
        public override bool TryGetLong(string columnName, out long? value)
        {
            try
            {
                var ordinal = _reader.GetOrdinal(columnName);
                if (ordinal == -1)
                {
                    value = null;
                    return false;
                }

                var resultValue = GetFieldValueWithRespect(_reader, ordinal, true);
                if (resultValue == null)
                {
                    value = null;
                    return true;
                }

                value = Convert.ToInt64(resultValue);
                return true;
            }
            catch
            {
                value = null;
                return false;
            }
        }

        /// <summary>
        /// Convert.ToBoolean accepts numbers, where 0 is false and any other value is true, and the
        /// strings "True" and "False". Any other text throws, which is caught and returns false.
        /// </summary>
        public override bool TryGetBoolean(string columnName, out bool? value)
        {
            try
            {
                var ordinal = _reader.GetOrdinal(columnName);
                if (ordinal == -1)
                {
                    value = null;
                    return false;
                }

                var resultValue = GetFieldValueWithRespect(_reader, ordinal, true);
                if (resultValue == null)
                {
                    value = null;
                    return true;
                }

                value = Convert.ToBoolean(resultValue);
                return true;
            }
            catch
            {
                value = null;
                return false;
            }
        }

        /// <summary>
        /// The fetched value, including null, is handed to the base class's ThrowOrParseStatus,
        /// which decides both the result and the return value.
        /// </summary>
        public override bool TryGetStatus(string path, out MonValueStatus? result)
        {
            try
            {
                var ordinal = _reader.GetOrdinal(path);
                if (ordinal == -1)
                {
                    result = null;
                    return false;
                }

                return ThrowOrParseStatus(GetFieldValueWithRespect(_reader, ordinal, true), out result);
            }
            catch
            {
                result = null;
                return false;
            }
        }

        /// <summary>
        /// The conversion to the requested data type happens only for non-null values. sourceIndex
        /// is not used in this lookup.
        /// </summary>
        public override bool TryGetValue(string path, MonDataType dataType, int sourceIndex, out object value)
        {
            try
            {
                var ordinal = _reader.GetOrdinal(path);
                if (ordinal == -1)
                {
                    value = null;
                    return false;
                }

                var resultValue = GetFieldValueWithRespect(_reader, ordinal, true);
                if (resultValue == null)
                {
                    value = null;
                    return true;
                }

                value = dataType.ConvertValueFrom(resultValue, true);
                return true;
            }
            catch
            {
                value = null;
                return false;
            }
        }

        /// <summary>
        /// As with the status lookup, a null field is not short-circuited here, so
        /// ThrowOrGetTimestamp receives it along with the options.
        /// </summary>
        protected override bool GetUtcTimestampCore(string path, MonTimestampOptions options, out DateTime result)
        {
            try
            {
                var ordinal = _reader.GetOrdinal(path);
                if (ordinal == -1)
                {
                    result = default;
                    return false;
                }

                return ThrowOrGetTimestamp(GetFieldValueWithRespect(_reader, ordinal, true), options, out result);
            }
            catch
            {
                result = default;
                return false;
            }
        }

        public override async Task<MonBeginReadResult> BeginReadAsync(IMonRuntimeDeviceBase owner, StringBuilder query, IEnumerable<IMonTemplateOutputParameter> outputParameters, CancellationToken cancellationToken)
        {
            // The connection must be open before the driver builds the command on it.
            _connection = _driver.CreateConnection(_channel);
            await _connection.OpenAsync(cancellationToken).ConfigureAwait(false);

            _command = _driver.CreateCommand(_connection, query, _timeoutMillis);

            // The capabilities of the channel's connector type decide how parameter names are
            // formed below.
            var connectorCapabilities = MonConnectorCapabilities.Find(_channel.ConnectorType);

            if (outputParameters != null)
            {
                foreach (var parameter in outputParameters)
                {
                    var param = _command.CreateParameter();
                    // With named parameters the prefix is joined to the template name. Otherwise
                    // every parameter gets only the prefix, so values are matched by position, and
                    // the order in which outputParameters is enumerated must follow the
                    // placeholders in the query.
                    param.ParameterName = connectorCapabilities.UseNamedParameter
                        ? connectorCapabilities.ParameterPrefix + parameter.Name
                        : connectorCapabilities.ParameterPrefix;
                    param.Value = parameter.Value;
                    _command.Parameters.Add(param);

                    // The ODBC type is set up after the value is assigned, so the shared helper
                    // can see the value on the parameter.
                    if (param is OdbcParameter odbcParameter)
                    {
                        MonDbConnectorDriverBase.SetupOdbcType(odbcParameter);
                    }
                }
            }

            // All parameters must be added before execution. The returned reader is positioned
            // before the first row, so MoveNextRecord has to be called before any field is read.
            _reader = await _command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false);
            return MonBeginReadResult.Success;
        }

        protected override void SelectTokensCore(IMonCommonPathDataAddress address)
        {
            throw new NotSupportedException();
        }

        public override bool MoveNextToken()
        {
            throw new NotSupportedException();
        }

        public override IEnumerable GetValues(string valuePath, MonStatusUsage statusUsage, string statusPath, MonTimestampUsage timestampUsage, string timestampPath)
        {
            yield return 1;
        }

        #endregion
    }
}
