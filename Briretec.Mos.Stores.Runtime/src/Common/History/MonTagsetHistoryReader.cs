using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	/// <summary>
	///     Provides a standard <seealso cref="MonLegacyHistoryReader{TItem, TAddress}" /> implementation for data sources that store tag set
	///     entries, and can instantiate the use of
	///     <see cref="MonTagsetHistoryParserTask{TDataSource, TItem, TAddress, TTaskArgs, TTemporaryResult}" />
	///     instances for parsing query results.
	/// </summary>
	/// <typeparam name="TDataSource">The data source type.</typeparam>
	/// <typeparam name="TItem">The item type.</typeparam>
	/// <typeparam name="TAddress">The item address type.</typeparam>
	/// <typeparam name="TTemporaryResult">The temporary result type used prior to parsing.</typeparam>
	/// <typeparam name="TLeftQuery">The left query type.</typeparam>
	/// <typeparam name="TMiddleQuery">The middle query type.</typeparam>
	/// <typeparam name="TRightQuery">The right query type.</typeparam>
	/// <typeparam name="TTask">The task type that performs the post-processing.</typeparam>
	/// <typeparam name="TTaskArgs">The task args type used to control execution of the task instance.</typeparam>
	public abstract class
		MonTagsetHistoryReader<TDataSource, TItem, TAddress, TTemporaryResult, TLeftQuery, TMiddleQuery, TRightQuery,
				TTask, TTaskArgs> :
			MonLegacyHistoryReader<TItem, TAddress>
		where TDataSource : IMonObjectPrototype
		where TItem : MonFixedHistoryItem<TAddress>
		where TAddress : IMonHistoryAddressPrototype
		where TLeftQuery : MonHistorySql
		where TMiddleQuery : MonHistorySql
		where TRightQuery : MonHistorySql
		where TTask : MonTagsetHistoryParserTask<TDataSource, TItem, TAddress, TTaskArgs, TTemporaryResult>
		where
		TTaskArgs : MonTagsetHistoryParserTaskArgs<TDataSource, TItem, TAddress, TTemporaryResult>
	{
		/// <summary>
		///     Creates a new <seealso cref="MonTagsetHistoryReader{TDataSource, TItem, TAddress, TTemporaryResult, TLeftQuery, TMiddleQuery, TRightQuery, TTask, TTaskArgs}" /> instance.
		/// </summary>
		/// <param name="historian">The historian.</param>
		/// <param name="prototype">The data source prototype.</param>
		/// <exception cref="ArgumentNullException">Prototype is null.</exception>
		protected MonTagsetHistoryReader(IMonRuntimeHistorian historian, TDataSource prototype)
			: base(historian)
		{
			// The null check runs after the base constructor, so a base constructor that throws is
			// seen first.
			if (prototype == null)
			{
				throw new ArgumentNullException(nameof(prototype));
			}
			Prototype = prototype;
		}

		/// <summary>
		///     Creates the left-stage SQL query.
		/// </summary>
		/// <param name="params">The read parameters.</param>
		/// <param name="itemsToRead">The items to read.</param>
		/// <param name="continuePoint">The continue point, if any.</param>
		/// <returns>A <typeparamref name="TLeftQuery" /> instance.</returns>
		protected abstract TLeftQuery CreateLeftSql(MonReadHistoryParameters @params,
			IEnumerable<TItem> itemsToRead, MonHistoryContinuePoint continuePoint);

		/// <summary>
		///     Creates the middle-stage SQL query.
		/// </summary>
		/// <param name="params">The read parameters.</param>
		/// <param name="itemsToRead">The items to read.</param>
		/// <param name="continuePoint">The continue point, if any.</param>
		/// <returns>A <typeparamref name="TMiddleQuery" /> instance.</returns>
		protected abstract TMiddleQuery CreateMiddleSql(MonReadHistoryParameters @params,
			IEnumerable<TItem> itemsToRead, MonHistoryContinuePoint continuePoint);

		/// <summary>
		///     Creates the right-stage SQL query.
		/// </summary>
		/// <param name="params">The read parameters.</param>
		/// <param name="itemsToRead">The items to read.</param>
		/// <param name="continuePoint">The continue point, if any.</param>
		/// <returns>A <typeparamref name="TRightQuery" /> instance.</returns>
		protected abstract TRightQuery CreateRightSql(MonReadHistoryParameters @params,
			IEnumerable<TItem> itemsToRead, MonHistoryContinuePoint continuePoint);

		/// <summary>
		///     Creates the task used to perform the post-processing step.
		/// </summary>
		/// <param name="args">The arguments.</param>
		/// <returns>A <typeparamref name="TTask" /> instance.</returns>
		protected abstract TTask CreateParserTask(TTaskArgs args);

		/// <summary>
		///     Creates the task parameters.
		/// </summary>
		/// <param name="historian">The historian.</param>
		/// <param name="prototype">The data source prototype.</param>
		/// <param name="params">The parameters.</param>
		/// <param name="group">The aggregation group.</param>
		/// <param name="temporaryResults">The temporary results.</param>
		/// <returns>A <typeparamref name="TTaskArgs" /> instance.</returns>
		protected abstract TTaskArgs CreateParserTaskArgs(IMonRuntimeHistorian historian, TDataSource prototype,
			MonReadHistoryParameters @params, MonAggregatedHistoryGroup<MonTagsetKeyCollection, MonUnit, TItem, TAddress> group, IList<TTemporaryResult> temporaryResults);

		/// <summary>
		///     Performs the SQL query and reads the result.
		/// </summary>
		/// <param name="params">The parameters.</param>
		/// <param name="query">The query.</param>
		/// <param name="sql">The SQL.</param>
		/// <returns>A <typeparamref name="TTemporaryResult" /> instance.</returns>
		protected abstract Task<TTemporaryResult> ExecuteSqlAsync(MonReadHistoryParameters @params, MonHistorySql query,
			StringBuilder sql);

		/// <summary>
		///     Reads historical data.
		/// </summary>
		/// <param name="params">The parameters.</param>
		/// <param name="group">The group.</param>
		protected override async Task ReadHistoryGroupCoreAsync(MonReadHistoryParameters @params, MonAggregatedHistoryGroup<MonTagsetKeyCollection, MonUnit, TItem, TAddress> group)
		{
			var queries = new List<MonHistorySql>();

			// This is a deferred query. Each Create*Sql call that enumerates it walks
			// group.ItemsToRead again.
			var allItemsToRead = group.ItemsToRead.SelectMany(x => x.Item2);

			var middleQuery = CreateMiddleSql(@params, allItemsToRead, group.ContinuePoint);
			// With no bounds requested, only the middle (range) query runs.
			if (@params.ReturnBounds == false)
			{
				queries.Add(middleQuery);
			}
			else
			{
				// The left (boundary) query runs only on the first pass: with no continue point,
				// or when the continue point is still on its first chance. Later continuations add
				// only the middle and right queries, so the left boundary is not read twice.
				if (group.ContinuePoint == null || group.ContinuePoint.FirstChance)
				{
					var leftQuery = CreateLeftSql(@params, allItemsToRead, group.ContinuePoint);
					queries.Add(leftQuery);
				}

				// The list order is left, middle, right. temporaryResults keeps that order, less
				// any query that yields no SQL, and the parser task receives it in that order.
				queries.Add(middleQuery);

				var rightQuery = CreateRightSql(@params, allItemsToRead, group.ContinuePoint);
				queries.Add(rightQuery);
			}

			var temporaryResults = new List<TTemporaryResult>();

			try
			{
				// Collect results.
				foreach (var query in queries)
				{
					// A query that cannot produce SQL is skipped and adds no entry to
					// temporaryResults. So the result count can be lower than the query count.
					if (query.TryCreateSql(out var sql))
					{
						Historian.Log(sql.ToString(), MonLogEventType.Trace);

						// ConfigureAwait(false) lets the rest of the loop resume on any thread,
						// not the caller's context.
						var temporaryResult = await ExecuteSqlAsync(@params, query, sql).ConfigureAwait(continueOnCapturedContext: false);
						temporaryResults.Add(temporaryResult);
					}
				}

				// Collect results complete.
				if (temporaryResults.Count > 0) // There are definitely some results to process.
				{
					// Post-process legacy-style (tag set) results.

					var taskArgs = CreateParserTaskArgs(Historian, Prototype, @params, group, temporaryResults);
					var task = CreateParserTask(taskArgs);

					// Queue the expensive task.
					var status = Historian.RuntimeContext.TaskDispatcher.EnqueueExpensive<TTask, TTaskArgs>(task, default(TTask), int.MaxValue).Result;
					// Any status other than Success leaves no task to parse the results, so the
					// group gets a failure with no exception, and no retry is made here.
					if (status != MonQueueOperationResultKind.Success)
					{
						// Did not provision for request re-queue, so post a failure.
						group.Result = new MonReadHistoryFailure(null);
						return;
					}
				}
				else // No query produced any SQL.
				{
					// This branch is reached only when no query produced SQL. The group then gets
					// an empty legacy result, not a failure.
					group.Result = new MonLegacyHistoryReadResult(false, null);
				}
			}
			catch (Exception ex)
			{
				// Any exception from query building, execution or task creation ends up here. Only
				// its message is logged, and the full exception is kept in the failure result.
				var error = string.Format("Failed to read historical data. {0}", ex.Message);
				Historian.Log(error, MonLogEventType.Error);

				group.Result = new MonReadHistoryFailure(ex);
			}
		}

		/// <inheritdoc />
		protected override MonUnit GetAggregationKey(TItem item)
		{
			// Every item maps to the same key, so a reader puts all its items into one aggregation
			// group and reads them with one set of queries.
			return MonUnit.Instance;
		}

		/// <summary>
		///     Gets the prototype.
		/// </summary>
		protected TDataSource Prototype { get; }

	}
}
