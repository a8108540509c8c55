/*
 * Reads InfluxDB history for connector tags by fitting connector-specific types into the generic
 * Influx history reader. The base reader calls these overrides: it turns each requested OPC item
 * into a fixed history item, groups items by their tag set, asks for left, middle and right query
 * builders for each group, and hands the responses to a parser task. The database, retention
 * policy and measurement identifiers are built once from the prototype and shared by every query
 * this reader builds. All three query builders get the same key set and field list, taken from the
 * addresses of the items being read.
 */
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Influx;
using Briretec.Mos.Stores.Influx.DataAddresses;
using Briretec.Mos.Stores.Runtime.Common;
using Briretec.Mos.Stores.Runtime.Common.History;
using Briretec.Mos.Stores.Runtime.Influx.Driver;
using Briretec.Mos.Stores.Runtime.Influx.Driver.QL;
using Opc.Ua.Server;

namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    public sealed class MonInfluxConnectorHistoryReader :
        MonInfluxHistoryReader<
            MonInfluxConnectorPrototype,
            MonFixedHistoryItem<MonInfluxConnectorTagAddressPrototype>,
            MonInfluxConnectorTagAddressPrototype,
            MonInfluxConnectorLeftSql,
            MonInfluxConnectorMiddleSql,
            MonInfluxConnectorRightSql, MonInfluxConnectorHistoryParserTask,
            MonInfluxConnectorHistoryParserArgs>
    {
        /// <summary>
        /// Built once in the constructor and passed to every left, middle and right query this
        /// instance creates.
        /// </summary>
        private readonly MonInfluxQlIdentifier _database;
        private readonly MonInfluxQlIdentifier _retentionPolicy;
        private readonly MonInfluxQlIdentifier _measurement;

        public MonInfluxConnectorHistoryReader(IMonRuntimeHistorian historian, MonInfluxConnectorPrototype prototype,
            [NotNull] MonInfluxDbDriver client)
            : base(historian, prototype, client)
        {
            _database = new MonInfluxQlIdentifier(prototype.Database);
            _retentionPolicy = new MonInfluxQlIdentifier(prototype.RetentionPolicy);
            _measurement = new MonInfluxQlIdentifier(prototype.Measurement);
        }

        /// <summary>
        /// The number of items requested together comes straight from the prototype's
        /// ItemsPerRequest setting.
        /// </summary>
        protected override int GroupSize => Prototype.ItemsPerRequest;

        protected override MonFixedHistoryItem<MonInfluxConnectorTagAddressPrototype> GetFixedItem(int opcIndex,
            IAggregateCalculator calculator, MonHistoryContinuePoint startFrom,
            IMonHistoryItemInfoProvider item)
        {
            var info = item.Info;

            // The history address must be a connector tag address; any other address type makes
            // this cast throw InvalidCastException.
            var address = (MonInfluxConnectorTagAddressPrototype) info.HistoryAddress;

            return new MonFixedHistoryItem<MonInfluxConnectorTagAddressPrototype>(opcIndex, address, calculator,
                info.ValueConverter, info.Strict, info.OriginType, info.TargetType, startFrom);
        }

        /// <summary>
        /// Items whose addresses give equal tag-set keys land in the same group, so a single query
        /// can serve all of them.
        /// </summary>
        protected override MonTagsetKeyCollection GetGroupKey(MonFixedHistoryItem<MonInfluxConnectorTagAddressPrototype> item)
        {
            return item.Address.GetTagAddressTuple().AsKeys();
        }

        protected override MonInfluxConnectorHistoryParserTask CreateParserTask(MonInfluxConnectorHistoryParserArgs args)
        {
            // No completion callback is passed, so this task reports nothing back through a
            // callback of its own.
            return new MonInfluxConnectorHistoryParserTask(this, args, null);
        }

        protected override MonInfluxConnectorHistoryParserArgs CreateParserTaskArgs(IMonRuntimeHistorian historian,
            MonInfluxConnectorPrototype prototype, MonReadHistoryParameters @params,
            MonAggregatedHistoryGroup<MonTagsetKeyCollection, MonUnit, MonFixedHistoryItem<MonInfluxConnectorTagAddressPrototype>, MonInfluxConnectorTagAddressPrototype> group,
            IList<MonInfluxHistoryTemporaryResult> temporaryResults)
        {
            return new MonInfluxConnectorHistoryParserArgs(historian, @params, temporaryResults, prototype, group);
        }

        protected override MonInfluxConnectorLeftSql CreateLeftSql(MonReadHistoryParameters @params,
            IEnumerable<MonFixedHistoryItem<MonInfluxConnectorTagAddressPrototype>> itemsToRead,
            MonHistoryContinuePoint continuePoint)
        {
            // This Select is lazy, so it is enumerated again by GetAddressKeys and by the field
            // projection below.
            var addresses = itemsToRead.Select(x => x.Address);

            // The keys go into a HashSet, so items that share a tag set add one key. The field
            // names are not deduplicated here.
            var keys = MonInfluxUtils.GetAddressKeys(addresses);
            var fields = addresses.Select(x => x.FieldKey);

            return new MonInfluxConnectorLeftSql(@params, continuePoint, _database, _retentionPolicy, _measurement, keys,
                fields);
        }

        protected override MonInfluxConnectorMiddleSql CreateMiddleSql(MonReadHistoryParameters @params,
            IEnumerable<MonFixedHistoryItem<MonInfluxConnectorTagAddressPrototype>> itemsToRead,
            MonHistoryContinuePoint continuePoint)
        {
            // Same key and field projection as the left query; only the builder type, and so the
            // time filter it makes, differs.
            var addresses = itemsToRead.Select(x => x.Address);

            var keys = MonInfluxUtils.GetAddressKeys(addresses);
            var fields = addresses.Select(x => x.FieldKey);

            return new MonInfluxConnectorMiddleSql(@params, continuePoint, _database, _retentionPolicy, _measurement, keys,
                fields);
        }

        protected override MonInfluxConnectorRightSql CreateRightSql(MonReadHistoryParameters @params,
            IEnumerable<MonFixedHistoryItem<MonInfluxConnectorTagAddressPrototype>> itemsToRead,
            MonHistoryContinuePoint continuePoint)
        {
            // Same projection again for the right query, so the three stages always filter on the
            // same tags and fields.
            var addresses = itemsToRead.Select(x => x.Address);

            var keys = MonInfluxUtils.GetAddressKeys(addresses);
            var fields = addresses.Select(x => x.FieldKey);

            return new MonInfluxConnectorRightSql(@params, continuePoint, _database, _retentionPolicy, _measurement, keys,
                fields);
        }
    }
}
