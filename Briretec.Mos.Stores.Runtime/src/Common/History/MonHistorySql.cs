/*
 * Base class for building one SQL history query per read stage. The constructor narrows the time
 * window by any continue point. Subclasses supply the stage, the time filter and the query text.
 * The ORDER BY and LIMIT fragments follow from the stage and the read direction. TryCreateSql is
 * the entry point, and it declines to build a right-bound query when no right-bound time exists.
 */
using System;
using System.Globalization;
using System.Text;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime.History;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public abstract class MonHistorySql
	{
		protected MonHistorySql([NotNull] MonReadHistoryParameters @params, MonHistoryContinuePoint continuePoint)
		{
			Options = @params ?? throw new ArgumentNullException(nameof(@params));
			NextStartTime = @params.StartTime;
			NextEndTime = @params.EndTime;
			// A continue point moves only the edge the read advances from: the start for forward
			// reads and the end for backward ones.
			if (continuePoint != null)
			{
				if (@params.IsForward)
				{
					NextStartTime = continuePoint.NextTime;
				}
				else
				{
					NextEndTime = continuePoint.NextTime;
				}
			}
		}

		public MonReadHistoryParameters Options { get; }

		/// <summary>
		/// null means it's not specified
		/// </summary>
		public DateTime? NextStartTime { get; set; }

		/// <summary>
		/// null means it's not specified
		/// </summary>
		public DateTime? NextEndTime { get; set; }

		protected MonSqlOrder SqlOrder
		{
			get
			{
				// The left bound lies outside the window, so its order runs against the read
				// direction: a forward read sorts DESC to reach the latest row before the start.
				if (Stage == MonReadHistoryStage.LeftBound)
				{
					if (!Options.IsForward)
						return MonSqlOrder.ASC;

					return MonSqlOrder.DESC;
				}

				if (!Options.IsForward)
					return MonSqlOrder.DESC;

				return MonSqlOrder.ASC;
			}
		}

		protected string GetOrderModeText()
		{
			switch (SqlOrder)
			{
				case MonSqlOrder.ASC:
					return "ASC";
				case MonSqlOrder.DESC:
					return "DESC";
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		protected long? Limit
		{
			get
			{
				// Bound stages and identical-time reads need only a single row.
				if (Stage == MonReadHistoryStage.LeftBound || Stage == MonReadHistoryStage.RightBound || Options.IsIdenticalTime)
				{
					return 1;
				}

				if (Options.LimitPerNode != null)
				{
					// One extra row beyond LimitPerNode is fetched when the read can continue, so
					// a limit of 100 gives LIMIT 101. The presence of that row shows that more
					// data remains.
					return Options.CanBeContinued ? (Options.LimitPerNode.Value + 1) : Options.LimitPerNode.Value;
				}

				return null;
			}
		}

		protected string GetLimitText()
		{
			var limit = Limit;
			// With no limit the fragment is empty, so the query has no LIMIT clause.
			if (limit == null)
				return string.Empty;
			return $"LIMIT {limit.Value.ToString(CultureInfo.InvariantCulture)}";
		}

		public bool TryCreateSql(out StringBuilder sql)
		{
			if (Stage == MonReadHistoryStage.RightBound)
			{
				if (Options.RightBoundTime == null)
				{
					sql = null;
					return false;
				}
			}

			sql = GenerateQuery();
			return true;
		}

		protected abstract string GetTimeWhereText();

		protected abstract StringBuilder GenerateQuery();

		protected abstract string TimeColumnName { get; }
		public abstract MonReadHistoryStage Stage { get; }

		public enum MonSqlOrder
		{
			ASC,
			DESC
		}
	}
}
