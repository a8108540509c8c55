/*
 * Bundles what a parser task needs for one iteration: the historian, the read parameters, the
 * temporary query results, the data source prototype and the aggregated group, which also receives
 * the parse outcome.
 */
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Utils;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public abstract class MonTagsetHistoryParserTaskArgs<TDataSource, TItem, TBaseAddress, TIntermediateResult> : MonTaskIterationBase
		where TDataSource : IMonObjectPrototype
		where TItem : MonFixedHistoryItem<TBaseAddress>
		where TBaseAddress : IMonHistoryAddressPrototype
	{
		protected MonTagsetHistoryParserTaskArgs(IMonRuntimeHistorian historian,
			MonReadHistoryParameters @params, IList<TIntermediateResult> temporaryResults, 
			TDataSource proto, MonAggregatedHistoryGroup<MonTagsetKeyCollection, MonUnit, TItem, TBaseAddress> group)
		{
			Historian = historian;
			Params = @params;
			TemporaryResults = temporaryResults;
			Proto = proto;
			Group = group;
		}

		/// <summary>
		/// Empty: none of the held references is disposed or cleared here.
		/// </summary>
		public override void Destroy()
		{
		}

		public TDataSource Proto { get; }
		public IMonRuntimeHistorian Historian { get; }
		/// <summary>
		/// Holds one entry per executed query; the task parses them in list order into a single
		/// result.
		/// </summary>
		public IList<TIntermediateResult> TemporaryResults { get; }
		public MonReadHistoryParameters Params { get; }
		public MonAggregatedHistoryGroup<MonTagsetKeyCollection, MonUnit, TItem, TBaseAddress> Group { get; }
	}
}
