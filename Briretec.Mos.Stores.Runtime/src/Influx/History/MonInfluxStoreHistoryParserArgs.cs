/*
 * Parser arguments for store series. The class closes the generic Influx parser arguments over the
 * store provider, fixed series and address types, and passes the historian, read parameters,
 * temporary results, prototype and aggregated group straight to the base. The reader builds one
 * per group in CreateParserTaskArgs and hands it to the parser task.
 */
namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    #region Using Directives

    using System.Collections.Generic;
    using Briretec.Mos.Core.Runtime.History;
    using Briretec.Mos.Core.Utils;
    using Briretec.Mos.Stores.Influx;
    using Briretec.Mos.Stores.Influx.Addresses;
    using Briretec.Mos.Stores.Runtime.Common;
    using Briretec.Mos.Stores.Runtime.Common.History;

    #endregion

    public sealed class MonInfluxStoreHistoryParserArgs :
        MonInfluxHistoryParserArgs<IMonInfluxStoreProviderPrototype, MonFixedTimeSeries<IMonInfluxStoreAddressPrototype>,
            IMonInfluxStoreAddressPrototype>
    {
        public MonInfluxStoreHistoryParserArgs(
            IMonRuntimeHistorian historian,
            MonReadHistoryParameters @params,
            IList<MonInfluxHistoryTemporaryResult> temporaryResults,
            IMonInfluxStoreProviderPrototype proto,
            MonAggregatedHistoryGroup<MonTagsetKeyCollection, MonUnit,
                MonFixedTimeSeries<IMonInfluxStoreAddressPrototype>,
                IMonInfluxStoreAddressPrototype> group)
            : base(historian, @params, temporaryResults, proto, group)
        {
        }
    }
}
