/*
 * Holds the inputs of one Influx history parser run: the historian, read parameters, the raw
 * responses, the data source prototype and the aggregated item group. Everything is passed to the
 * tagset base class, and the Influx temporary result is fixed as the result type.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Runtime.Common;
using Briretec.Mos.Stores.Runtime.Common.History;

namespace Briretec.Mos.Stores.Runtime.Influx.History
{
    public abstract class MonInfluxHistoryParserArgs<TDataSourcePrototype, TSamplingItem, TBaseAddress> :
        MonTagsetHistoryParserTaskArgs<TDataSourcePrototype, TSamplingItem, TBaseAddress, MonInfluxHistoryTemporaryResult>
        where TDataSourcePrototype : IMonObjectPrototype
        where TSamplingItem : MonFixedHistoryItem<TBaseAddress>
        where TBaseAddress : IMonHistoryAddressPrototype
    {
        /// <summary>
        /// All arguments are stored by the base class. This constructor only narrows the result
        /// type to the Influx JSON response.
        /// </summary>
        protected MonInfluxHistoryParserArgs(IMonRuntimeHistorian historian, MonReadHistoryParameters @params,
            IList<MonInfluxHistoryTemporaryResult> temporaryResults, TDataSourcePrototype proto,
            MonAggregatedHistoryGroup<MonTagsetKeyCollection, MonUnit, TSamplingItem, TBaseAddress> group) : base(historian,
            @params, temporaryResults, proto, group)
        {
        }
    }
}
