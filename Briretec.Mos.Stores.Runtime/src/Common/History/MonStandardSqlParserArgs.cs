/*
 * Carries the inputs of one SQL parse iteration and adds the map from runtime series to database
 * ids, which the parser needs to route each row to its item.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common.Addresses;
using System;
using System.Collections.Generic;
using Briretec.Mos.Stores.StandardSql;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public sealed class MonStandardSqlParserArgs<TBaseAddress>
		: MonTagsetHistoryParserTaskArgs<IMonStandardSqlStoreProviderPrototype, MonFixedTimeSeries<TBaseAddress>, TBaseAddress
		, MonStandardSqlTemporaryData>
		where TBaseAddress : IMonTimeSeriesDbStoreAddressPrototype
	{
		public MonStandardSqlParserArgs(IMonRuntimeHistorian historian,
							MonReadHistoryParameters @params,
							IList<MonStandardSqlTemporaryData> temporaryResults,
							IMonStandardSqlStoreProviderPrototype proto,
							MonAggregatedHistoryGroup<MonTagsetKeyCollection, MonUnit, MonFixedTimeSeries<TBaseAddress>, TBaseAddress> group,
							[NotNull] IDictionary<MonRuntimeTimeSeries, int> seriesIds)
									: base(historian, @params, temporaryResults, proto, group)
		{
			// A null map is rejected at construction.
			SeriesIds = seriesIds ?? throw new ArgumentNullException(nameof(seriesIds));
		}

		/// <summary>
		/// The reader passes its own map here by reference, so both sides look up ids in the same
		/// dictionary object.
		/// </summary>
		public IDictionary<MonRuntimeTimeSeries, int> SeriesIds { get; }
	}
}
