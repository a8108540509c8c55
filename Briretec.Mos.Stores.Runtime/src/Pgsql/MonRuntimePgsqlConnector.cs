/*
 * Runtime device for a database connector. On construction it composes an application name from
 * the major.minor version of the store assembly, and it creates a diagnostic property that mirrors
 * MaxQuerySize, starting at 0. While polling, timeout, socket and Npgsql errors are rewrapped as
 * MonCommunicationException; other exceptions pass through the interceptor without a throw. Tag
 * values are rendered as quoted SQL string literals, and only string tuples are supported.
 */
using System;
using System.Linq.Expressions;
using System.Net.Sockets;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.Pgsql;
using Briretec.Mos.Stores.Pgsql.DataAddresses;
using Briretec.Mos.Stores.Pgsql.Runtime;
using Briretec.Mos.Stores.Pgsql.TsAddresses;
using Briretec.Mos.Stores.Runtime.Common;
using Briretec.Mos.Stores.Runtime.Pgsql.Dispatchers;
using Npgsql;

namespace Briretec.Mos.Stores.Runtime.Pgsql
{
    public sealed class MonRuntimePgsqlConnector : MonRuntimeCapacityDevice<MonPgsqlConnector, MonPgsqlConnectorPrototype, MonPgsqlConnectorTagAddressPrototype, MonPgsqlConnectorObtainer, MonPgsqlConnectorBundle>, IMonRuntimePgsqlConnector, IMonRuntimePrimaryDevice, IMonRuntimeDeviceBase, IMonRuntimeOpcUaOrganize, IMonRuntimeObject, IMonRuntimeHierarchy, IMonRuntimeHistorian, IMonServiceAccessObject
    {
        private readonly string _applicationName;

        private readonly MonRuntimeStatisticProperty<long> _maxQuerySize;

        public MonRuntimePgsqlConnector(MonPgsqlConnector creator) : base(creator)
        {
            var version = typeof(MonRuntimePgsqlStore).Assembly.GetName().Version;
            _applicationName = string.Format(MonRuntimeTagsetStore<MonPgsqlStoreProvider, MonPgsqlStoreProviderPrototype, MonPgsqlStoreController, IMonPgsqlStoreAddressPrototype, MonPgsqlStoreControllerKey>.USER_AGENT_FORMAT, version.ToString(2));

            _maxQuerySize = MonMosUtils.CreateDiagnosticPropertyProjection<long>(this, this, MonLambdaUtils.GetPropertyInfo<MonRuntimePgsqlConnector>(this, x => x.MaxQuerySize));
            // Seeds the diagnostic projection with 0, so it reports a value from the start.
            _maxQuerySize.UpdateValue(0L);
        }


        /// <summary>
        /// Only these three exception types are rethrown, each keeping the original as the inner
        /// exception; the interceptor simply returns for anything else.
        /// </summary>
        public override void PollReadWriteErrorInterceptor(Exception x)
        {
            if (x is TimeoutException || x is SocketException || x is NpgsqlException)
            {
                throw new MonCommunicationException(x.Message, x, true);
            }
        }

        /// <summary>
        /// Only string tuples are rendered; every other tuple type throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string GetTagsValues(IMonCommonDatabaseConnectorTagAddressTuple arg)
        {
            switch (arg.TupleType)
            {
                case MonDatabaseConnectorTupleDataType.String:
                    return QuoteLiteral(arg.TagValue);
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Builds a standard SQL string literal by doubling embedded single quotes; for example,
        /// it's becomes 'it''s'. A null value converts to an empty string and so yields ''.
        /// </summary>
        private static string QuoteLiteral(object value)
        {
            var text = Convert.ToString(value) ?? string.Empty;
            return "'" + text.Replace("'", "''") + "'";
        }

        public override string FeatureBase => "pgsql";

        public long MaxQuerySize { get; set; }
    }
}
