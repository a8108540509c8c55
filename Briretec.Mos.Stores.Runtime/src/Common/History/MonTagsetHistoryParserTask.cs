/*
 * Runs the parsing step of a history read as a queued task. Every temporary result of the
 * iteration is parsed into one shared read result, which is then finalized and stored on the
 * group. Subclasses supply ParseTemporaryResults for their own row format. Errors other than a
 * requested cancellation are stored on the group as a MonReadHistoryFailure instead of
 * propagating.
 */
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public abstract class MonTagsetHistoryParserTask<TDataSource, TItem, TBaseAddress, TArgs, TTemporaryResult> : MonQueuedTask<TArgs>
		where TItem : MonFixedHistoryItem<TBaseAddress>
		where TBaseAddress : IMonHistoryAddressPrototype
		where TDataSource : IMonObjectPrototype
		where TArgs : MonTagsetHistoryParserTaskArgs<TDataSource, TItem, TBaseAddress, TTemporaryResult>
	{
		protected abstract void ParseTemporaryResults(MonLegacyHistoryReadResult result, TTemporaryResult input, TArgs args, 
			IEnumerable<TItem> itemsPerResult);

		protected MonTagsetHistoryParserTask(
			IMonTaskProducer producer,
			[NotNull] TArgs iteration,
			[CanBeNull] Action<MonQueuedCompleteCallbackArgs<TArgs>> completeCallback)
			: base(producer, iteration, completeCallback)
		{
		}

		protected override void DoIteration(TArgs iteration)
		{
			try
			{
				var result = new MonLegacyHistoryReadResult(false, null);
				foreach (var temporaryResult in iteration.TemporaryResults)
				{
					// Flattens the second element of each group entry into one lazy sequence; it
					// is re-evaluated each time the parser enumerates it.
					var allItems = iteration.Group.ItemsToRead.SelectMany(x => x.Item2);
					ParseTemporaryResults(result, temporaryResult, iteration, allItems);
				}
				// Finalizing happens only after every temporary result has been parsed, so values
				// from all stages are in the result first.
				result.FinalizeData(iteration.Params, iteration.Historian.HistorianCapabilities);
				iteration.Group.Result = result;
			}
			catch (Exception e)
			{
				// A cancellation raised by the request's own token is only logged as a warning and
				// leaves Group.Result unset. An OperationCanceledException from any other source
				// is stored as a failure.
				if (e is OperationCanceledException)
				{
					if (iteration.Params.CancellationToken.IsCancellationRequested)
					{
						iteration.Historian?.Log("Unable to complete historical request before the operation was canceled",MonLogEventType.Warning);
						return;
					}
				}
				iteration.Group.Result = new MonReadHistoryFailure(e);
			}
		}

		public override string GetDisplayDetails()
		{
			string startTime;
			if (Iteration.Params.StartTime.HasValue)
			{
				startTime = Iteration.Params.StartTime.ToString();
			}
			else
			{
				startTime = "unspecified";
			}
			string endTime;
			if (Iteration.Params.EndTime.HasValue)
			{
				endTime = Iteration.Params.EndTime.ToString();
			}
			else
			{
				endTime = "unspecified";
			}
			// ITEMS TO PROCESS counts the entries of ItemsToRead, not the flattened items.
			return $"Read historical data = {Iteration.Historian.GetId()?.ToString()}, START = {startTime}, END = {endTime}, ITEMS TO PROCESS = {Iteration.Group.ItemsToRead.Count}";
		}
	}
}
