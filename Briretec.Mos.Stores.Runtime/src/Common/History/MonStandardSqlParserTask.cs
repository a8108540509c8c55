/*
 * Turns rows returned by SQL queries into history values for the requested items. Each row is
 * checked against every item of the group. An item takes the row when its underlying series maps
 * to the row's id. The value is then added as a double under the item's OPC index, with the row's
 * time, its status meaning and the stage of its query.
 */
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Stores.Common.Addresses;
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Stores.StandardSql;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public sealed class MonStandardSqlParserTask<TBaseAddress> : MonTagsetHistoryParserTask
		<IMonStandardSqlStoreProviderPrototype, MonFixedTimeSeries<TBaseAddress>, TBaseAddress, MonStandardSqlParserArgs<TBaseAddress>, MonStandardSqlTemporaryData>
		where TBaseAddress : IMonTimeSeriesDbStoreAddressPrototype
	{
		public MonStandardSqlParserTask(IMonTaskProducer producer, [NotNull] MonStandardSqlParserArgs<TBaseAddress> iteration, [CanBeNull] Action<MonQueuedCompleteCallbackArgs<MonStandardSqlParserArgs<TBaseAddress>>> completeCallback)
			: base(producer, iteration, completeCallback)
		{
			
		}

		protected override void ParseTemporaryResults(MonLegacyHistoryReadResult result, MonStandardSqlTemporaryData input,
						 MonStandardSqlParserArgs<TBaseAddress> args, IEnumerable<MonFixedTimeSeries<TBaseAddress>> itemsPerResult)
		{
			foreach (var row in input.Rows)
			{
				// Status is decoded once per row and reused for every item the row matches.
				var status = new MonRuntimeValueStatus(row.Status);
				foreach (var item in itemsPerResult)
				{
					int opcIndex = item.OpcIndex;
					var underlying = item.Underlying;
					var valueConverter = item.ValueConverter;
					if (args.SeriesIds.TryGetValue(underlying, out var id))
					{
						// With a row of id 7 and items mapped to 7 and 9, only the first item gets
						// the value; items absent from the map get nothing.
						if (row.Id == id)
						{
							var intermediateResult = result.GetOrAddHistoryValues(opcIndex, valueConverter, MonDataType.Double, item.StartFrom, item.Calculator);
							intermediateResult.AddValue(row.UtcTime, row.Value, status.Meaning, input.Stage);
						}
					}
					// Cancellation is checked after each item and after each row, so the
					// rows-times-items loop stops promptly.
					args.Params.CancellationToken.ThrowIfCancellationRequested();
				}
				args.Params.CancellationToken.ThrowIfCancellationRequested();
			}
		}
	}
}
