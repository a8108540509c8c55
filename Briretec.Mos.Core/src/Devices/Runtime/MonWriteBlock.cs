/*
 * Base for a block of values sent in one write. Values, per-entry results and timestamps are
 * reached through MonArrayMiddleman wrappers, and subclasses supply the hint, kind and callback.
 * Results are set per index or all at once, and HasErrors reports whether any stored status is
 * bad.
 */
using System;
using System.Linq;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime
{
	public abstract class MonWriteBlock : IMonWriteBlock
	{
		#region ctor

		protected MonWriteBlock(
			[NotNull] MonArrayMiddleman<object> values,
			[NotNull] MonArrayMiddleman<MonRuntimeValueStatus> results,
			MonArrayMiddleman<DateTime>? timestamps
		)
		{
			// Timestamps may be null here, but GetTimestamp, SetResults and SetCertainResult use
			// them without a check and throw NullReferenceException if they are missing.
			_results = results ?? throw new ArgumentNullException(nameof(results));
			_timestamps = timestamps;
			Values = values ?? throw new ArgumentNullException(nameof(values));
		}

		#endregion

		#region IMonWriteBlock

		public void SetCorrectedValue(int index, [NotNull] object value)
		{
			Values[index] = value;
		}

		public MonRuntimeValueStatus GetResult(int index)
		{
			return _results[index];
		}

		public DateTime GetTimestamp(int index)
		{
			return _timestamps![index];
		}

		/// <summary>
		/// The loop runs over the timestamp count, so the results array must be at least as long.
		/// With three timestamps, results 0 to 2 receive the status.
		/// </summary>
		public void SetResults(MonRuntimeValueStatus status, DateTime utcTime)
		{
			for ( var i = 0; i < _timestamps!.Count; i++ )
			{
				_results[i] = status;
				_timestamps[i] = utcTime;
			}
		}

		public void SetCertainResult(int index, MonRuntimeValueStatus status, DateTime utcTime)
		{
			_results[index] = status;
			_timestamps![index] = utcTime;
		}

		public MonArrayMiddleman<object> Values { get; }

		#endregion

		#region IMonAwaitingItemData

		public bool AwaitExecution { get; set; }

		public bool ShowAwaitExecutionError { get; set; }

		public abstract string GetHint();
		public abstract void InvokeCallback(IMonRuntimeDeviceBase owner);

		public abstract MonWriteBlockKind Kind { get; }

		/// <summary>
		/// Device specific parameter.
		/// Do not use this externally.
		/// </summary>
		public object? AwaitExecutionParameter { get; set; }
		#endregion

		#region Properties

		private readonly MonArrayMiddleman<MonRuntimeValueStatus> _results;
		private readonly MonArrayMiddleman<DateTime>? _timestamps;

		/// <summary>
		/// Null statuses count as not bad, so a block with no results set yet reports no errors.
		/// </summary>
		public bool HasErrors => _results.Any(status => status?.IsBad() ?? false);

		#endregion

	}
}
