/*
 * Maps each runtime interface type to a factory that wraps a design-time tracking object in its
 * runtime counterpart. The entries cover database and REST store providers, Influx and Postgres
 * connectors, and the Postgres, Influx 2.x, ODBC and REST channels with their requesters. A caller
 * looks up the runtime interface it needs and passes in the tracking object. The factory casts
 * that object to the matching concrete design type and builds the runtime wrapper around it.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Rest;
using Briretec.Mos.Stores.Rest.Runtime;
using Briretec.Mos.Stores.Influx.Runtime;
using Briretec.Mos.Stores.Mongo.Runtime;
using Briretec.Mos.Stores.MsSql.Runtime;
using Briretec.Mos.Stores.MySql;
using Briretec.Mos.Stores.Oracle.Runtime;
using Briretec.Mos.Stores.Pgsql.Runtime;
using Briretec.Mos.Stores.Runtime.DataConnectors;

namespace Briretec.Mos.Stores.Runtime
{
    /// <summary>
    /// Resolver whose whole job is to expose the type-to-factory table below.
    /// </summary>
    public sealed class MonRuntimeStoresInstanceResolver : IMonRuntimeInstanceResolver
    {
        /// <summary>
        /// Because this is an expression-bodied property, each read builds a new dictionary and new
        /// delegates, so changes made to one returned dictionary are not seen by later reads. Each
        /// factory uses a direct cast, so a tracking object of the wrong type throws
        /// InvalidCastException instead of yielding null. For example, the
        /// IMonRuntimeMongoStoreProvider entry needs x to be a MonMongoStoreProvider.
        /// </summary>
        public Dictionary<Type, Func<Briretec.Mos.Core.ObjectModel.IMonTrackingObject, IMonRuntimeObject>> Runtimes => new Dictionary<Type, Func<Briretec.Mos.Core.ObjectModel.IMonTrackingObject, IMonRuntimeObject>>
        {
            { typeof(IMonRuntimeMongoStoreProvider), (x) => new Mongo.MonRuntimeMongoStoreProvider((Stores.Mongo.MonMongoStoreProvider)x) },
            { typeof(IMonRuntimeInfluxStoreProvider), (x) => new Influx.MonRuntimeInfluxStoreProvider((Stores.Influx.MonInfluxStoreProvider)x) },
            { typeof(IMonRuntimeInfluxConnector), (x) => new Influx.MonRuntimeInfluxConnector((Stores.Influx.MonInfluxConnector)x) },
            { typeof(IMonRuntimePgsqlStoreProvider), (x) => new Pgsql.MonRuntimePgsqlStore((Stores.Pgsql.MonPgsqlStoreProvider)x) },
            { typeof(IMonRuntimePgsqlConnector), (x) => new Pgsql.MonRuntimePgsqlConnector((Stores.Pgsql.MonPgsqlConnector)x) },
            { typeof(IMonRuntimeRestStoreProvider), (x) => new Rest.MonRuntimeRestStoreProvider((MonRestStoreProvider)x) },
            { typeof(IMonRuntimeMsSqlStoreProvider), (x) => new MsSql.MonRuntimeMsSqlStore((Stores.MsSql.MonMsSqlStoreProvider)x) },
            { typeof(IMonRuntimeOracleStoreProvider), (x) => new Oracle.MonRuntimeOracleStore((Stores.Oracle.MonOracleStoreProvider)x) },
            { typeof(IMonRuntimeMySqlStoreProvider), (x) => new MySql.MonRuntimeMySqlStore((Stores.MySql.MonMySqlStoreProvider)x) },
            // Channels
            {typeof(IMonPostgresChannelRuntime), (x) =>new MonPostgresChannelRuntime((Stores.DataConnectors.MonPostgresChannel)x) },
            {typeof(IMonPostgresTimeSeriesDataSetRuntime), (x) => new MonPostgresTimeStampedRequesterRuntime((Stores.DataConnectors.MonPostgresTimeStampedSql)x) },
            {typeof(IMonPostgresCustomSqlRuntime), (x) => new MonPostgresCustomSqlRuntime((Stores.DataConnectors.MonPostgresCustomSql)x) },

            {typeof(IMonInflux2XChannelRuntime), (x) =>new MonInflux2XChannelRuntime((Stores.DataConnectors.MonInflux2XChannel)x) },
            {typeof(IMonInflux2XTimeSeriesDataSetRuntime), (x) => new MonInflux2XTimeStampedRequesterRuntime((Stores.DataConnectors.MonInflux2XTimeStampedSql)x) },
            {typeof(IMonInflux2XCustomSqlRuntime), (x) => new MonInflux2XCustomSqlRuntime((Stores.DataConnectors.MonInflux2XCustomSql)x) },

            {typeof(IMonOdbcChannelRuntime), (x) =>new MonOdbcChannelRuntime((Stores.DataConnectors.MonOdbcChannel)x) },
            {typeof(IMonOdbcTimeSeriesDataSetRuntime), (x) => new MonOdbcTimeStampedRequesterRuntime((Stores.DataConnectors.MonOdbcTimeStampedSql)x) },
            {typeof(IMonOdbcCustomSqlRuntime), (x) => new MonOdbcCustomSqlRuntime((Stores.DataConnectors.MonOdbcCustomSql)x) },

            {typeof(IMonRestChannelRuntime), (x) =>new MonRestChannelRuntime((Stores.DataConnectors.MonRestChannel)x) },
            {typeof(IMonRestRequestRuntime), (x) => new MonRestRequestRuntime((Stores.DataConnectors.MonRestRequester)x) },

        };
    }
}
