/*
 * Reads history for series kept in an Influx store. Items become fixed series grouped by their
 * line-protocol tag set, with the group size taken from SeriesPerRequest. Each group is queried
 * through left, middle and right SQL objects and parsed by a MonInfluxStoreHistoryParserTask. The
 * base reader drives that flow, and this class supplies the store-specific pieces. Database,
 * retention policy and measurement are read from the prototype once, at construction, and shared
 * by every query; the server UID text goes into the tags both for grouping and for the SQL tag
 * filter.
 */
namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Briretec.Mos.Core.Annotations;
    using Briretec.Mos.Core.Runtime.History;
    using Briretec.Mos.Core.TimeSeries.Runtime;
    using Briretec.Mos.Core.Utils;
    using Briretec.Mos.Stores.Influx;
    using Briretec.Mos.Stores.Influx.Addresses;
    using Briretec.Mos.Stores.Influx.DataAddresses;
    using Briretec.Mos.Stores.Runtime.Common;
    using Briretec.Mos.Stores.Runtime.Common.History;
    using Briretec.Mos.Stores.Runtime.Influx.Driver;
    using Briretec.Mos.Stores.Runtime.Influx.Driver.LP;
    using Briretec.Mos.Stores.Runtime.Influx.Driver.QL;
    using Opc.Ua.Server;

    #endregion

    public sealed class MonInfluxStoreHistoryReader :
        MonInfluxHistoryReader<IMonInfluxStoreProviderPrototype,
            MonFixedTimeSeries<IMonInfluxStoreAddressPrototype>, IMonInfluxStoreAddressPrototype, MonInfluxStoreLeftSql,
            MonInfluxStoreMiddleSql, MonInfluxStoreRightSql, MonInfluxStoreHistoryParserTask,
            MonInfluxStoreHistoryParserArgs>
    {
        /// <summary>
        /// Base64 server UID text passed to ToLineProtocolTags when building group keys and query
        /// tag keys.
        /// </summary>
        private readonly string _serverUidBase64;
        private readonly MonInfluxQlIdentifier _database;
        private readonly MonInfluxQlIdentifier _retentionPolicy;
        private readonly MonInfluxQlIdentifier _measurement;

        public MonInfluxStoreHistoryReader(IMonRuntimeHistorian historian, MonInfluxStoreProviderPrototype prototype,
            [NotNull] MonInfluxDbDriver client, string serverUidBase64)
            : base(historian, prototype, client)
        {
            _serverUidBase64 = serverUidBase64;

            // Wrapped once as identifiers so that every query reuses their escaped forms.
            _database = new MonInfluxQlIdentifier(prototype.Database);
            _retentionPolicy = new MonInfluxQlIdentifier(prototype.RetentionPolicy);
            _measurement = new MonInfluxQlIdentifier(prototype.Measurement);
        }

        /// <summary>
        /// Read afresh from the prototype on each access rather than cached.
        /// </summary>
        protected override int GroupSize => Prototype.SeriesPerRequest;

        protected override MonFixedTimeSeries<IMonInfluxStoreAddressPrototype> GetFixedItem(int opcIndex,
            IAggregateCalculator calculator, MonHistoryContinuePoint startFrom,
            IMonHistoryItemInfoProvider item)
        {
            var info = item.Info;

            // Both casts throw InvalidCastException if the history address is not a store address
            // or the item is not a MonRuntimeTimeSeries.
            var address = (IMonInfluxStoreAddressPrototype) info.HistoryAddress;
            var proto = (MonRuntimeTimeSeries) item;

            // The OPC index, calculator and continue point are kept with the series, alongside the
            // strict flag and the origin and target types from the item info.
            return new MonFixedTimeSeries<IMonInfluxStoreAddressPrototype>(
                opcIndex, address, calculator, null,
                info.Strict, info.OriginType, info.TargetType, startFrom, proto);
        }

        protected override MonTagsetKeyCollection GetGroupKey(MonFixedTimeSeries<IMonInfluxStoreAddressPrototype> item)
        {
            // Series whose address, path, stamp and comment yield the same tag pairs share a key,
            // so they fall into one group.
            return item.Address
                .ToLineProtocolTags(Historian.Context, Prototype, Historian.Stamp, item.Underlying.Path,
                    item.Underlying.Stamp, item.Underlying.Comment, _serverUidBase64).Select(x => x.ToPair()).AsKeys();
        }

        protected override MonInfluxStoreLeftSql CreateLeftSql(MonReadHistoryParameters @params,
            IEnumerable<MonFixedTimeSeries<IMonInfluxStoreAddressPrototype>> itemsToRead,
            MonHistoryContinuePoint continuePoint)
        {
            // Each stage builds its own key and field sets from the items it is given.
            TakeSqlParameters(itemsToRead, out var keys, out var fields);
            return new MonInfluxStoreLeftSql(@params, continuePoint, _database, _retentionPolicy, _measurement, keys,
                fields);
        }

        protected override MonInfluxStoreMiddleSql CreateMiddleSql(MonReadHistoryParameters @params,
            IEnumerable<MonFixedTimeSeries<IMonInfluxStoreAddressPrototype>> itemsToRead,
            MonHistoryContinuePoint continuePoint)
        {
            TakeSqlParameters(itemsToRead, out var keys, out var fields);
            return new MonInfluxStoreMiddleSql(@params, continuePoint, _database, _retentionPolicy, _measurement, keys,
                fields);
        }

        protected override MonInfluxStoreRightSql CreateRightSql(MonReadHistoryParameters @params,
            IEnumerable<MonFixedTimeSeries<IMonInfluxStoreAddressPrototype>> itemsToRead,
            MonHistoryContinuePoint continuePoint)
        {
            TakeSqlParameters(itemsToRead, out var keys, out var fields);
            return new MonInfluxStoreRightSql(@params, continuePoint, _database, _retentionPolicy, _measurement, keys,
                fields);
        }

        protected override MonInfluxStoreHistoryParserTask CreateParserTask(MonInfluxStoreHistoryParserArgs args)
        {
            // The reader itself acts as the task producer, and no completion callback is set.
            return new MonInfluxStoreHistoryParserTask(this, args, null);
        }

        protected override MonInfluxStoreHistoryParserArgs CreateParserTaskArgs(IMonRuntimeHistorian historian,
            IMonInfluxStoreProviderPrototype prototype, MonReadHistoryParameters @params,
            MonAggregatedHistoryGroup<MonTagsetKeyCollection, MonUnit,
                MonFixedTimeSeries<IMonInfluxStoreAddressPrototype>,
                IMonInfluxStoreAddressPrototype>
                group, IList<MonInfluxHistoryTemporaryResult> temporaryResults)
        {
            return new MonInfluxStoreHistoryParserArgs(historian, @params, temporaryResults, prototype, group);
        }

        /// <summary>
        /// Collects the tag-set keys and field names for one query from the items to read.
        /// </summary>
        private void TakeSqlParameters(
            IEnumerable<MonFixedTimeSeries<IMonInfluxStoreAddressPrototype>> itemsToRead, out
            HashSet<MonInfluxConnectorTagAddressKey> keys, out IList<string> fields)
        {
            keys = new HashSet<MonInfluxConnectorTagAddressKey>();
            fields = new List<string>();

            foreach (var group in itemsToRead)
            {
                // Built with the same tag arguments as GetGroupKey, including the server UID text.
                var connectorKey = new MonInfluxConnectorTagAddressKey(group.Address
                    .ToLineProtocolTags(Historian.Context, Prototype, Historian.Stamp, group.Underlying.Path,
                        group.Underlying.Stamp, group.Underlying.Comment, _serverUidBase64)
                    .Select(x => x.ToPair()));

                // Items with equal keys are stored once, so several fixed series that share a tag
                // set add a single entry.
                var tagSetFound = keys.Contains(connectorKey);

                if (!tagSetFound)
                {
                    keys.Add(connectorKey);
                }
            }

            // The fields are fixed to v and s for every item, matching the parser task's value and
            // status field names. An empty item list still yields both fields and an empty key
            // set.
            fields = new[] {"v", "s"};
        }
    }
}
