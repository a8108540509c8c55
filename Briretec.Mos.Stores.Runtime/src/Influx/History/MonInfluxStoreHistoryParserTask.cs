/*
 * Parses Influx results for store series by giving the generic parser task its store-specific
 * details: how a series' tag set is rebuilt, which fields hold the value and the status, the value
 * type, and how a status cell is read. The field names match the v and s that the reader queries,
 * so each returned row is read from those columns.
 */
namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    #region Using Directives

    using System;
    using System.Linq;
    using Briretec.Mos.Core.Annotations;
    using Briretec.Mos.Core.DataSources;
    using Briretec.Mos.Core.DataTypes;
    using Briretec.Mos.Core.Runtime;
    using Briretec.Mos.Core.Runtime.History;
    using Briretec.Mos.Core.Runtime.TaskDispatcher;
    using Briretec.Mos.Core.Utils;
    using Briretec.Mos.Stores.Common;
    using Briretec.Mos.Stores.Influx;
    using Briretec.Mos.Stores.Influx.Addresses;
    using Briretec.Mos.Stores.Influx.DataAddresses;
    using Briretec.Mos.Stores.Runtime.Common;
    using Briretec.Mos.Stores.Runtime.Common.History;
    using Newtonsoft.Json.Linq;

    #endregion

    public sealed class MonInfluxStoreHistoryParserTask :
        MonInfluxHistoryParserTask<IMonInfluxStoreProviderPrototype, MonFixedTimeSeries<IMonInfluxStoreAddressPrototype>,
            IMonInfluxStoreAddressPrototype, MonInfluxStoreHistoryParserArgs>
    {
        public MonInfluxStoreHistoryParserTask(IMonTaskProducer producer,
            [NotNull] MonInfluxStoreHistoryParserArgs iteration,
            [CanBeNull] Action<MonQueuedCompleteCallbackArgs<MonInfluxStoreHistoryParserArgs>> completeCallback)
            : base(producer, iteration, completeCallback)
        {
        }

        /// <summary>
        /// The server UID argument is null here, so ToLineProtocolTags encodes the context's server
        /// UID itself: the same Base64 text that the reader passes as _serverUidBase64.
        /// </summary>
        protected override MonInfluxConnectorTagAddressKey GetTagSet(MonInfluxStoreHistoryParserArgs args,
            MonFixedTimeSeries<IMonInfluxStoreAddressPrototype> fixedItem, IMonInfluxStoreAddressPrototype address)
        {
            // The tag pairs become the key used to match a result series to this address.
            return new MonInfluxConnectorTagAddressKey(
                address.ToLineProtocolTags(args.Historian.Context, args.Proto, args.Historian.Stamp, fixedItem.Underlying.Path,
                    fixedItem.Underlying.Stamp, fixedItem.Underlying.Comment, null).Select(x => x.ToPair()));
        }

        /// <summary>
        /// Every store address is read as Double; the address itself is not consulted.
        /// </summary>
        protected override MonDataType GetDataType(IMonInfluxStoreAddressPrototype address) => MonDataType.Double;

        protected override string GetValueFieldName(IMonInfluxStoreAddressPrototype address) => "v";

        protected override string GetStatusFieldName(IMonInfluxStoreAddressPrototype address) => "s";

        /// <summary>
        /// json is the row of cells, and columnIndex points at the status column. That cell is
        /// converted to int, so a cell holding 3 yields a status built from 3. A cell that cannot
        /// convert to int makes Value&lt;int&gt; throw.
        /// </summary>
        protected override MonRuntimeValueStatus GetStatusCode(MonReadHistoryParameters token,
            IMonInfluxStoreAddressPrototype address, JToken json, int columnIndex)
        {
            return new MonRuntimeValueStatus(json[columnIndex].Value<int>());
        }
    }
}
