/*
 * Holds the rows one query returned, each with time, value, status and series id, plus the stage
 * of that query.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.Runtime.History;

namespace Briretec.Mos.Stores.Runtime.Common.History
{
	public sealed class MonStandardSqlTemporaryData
	{
		public MonStandardSqlTemporaryData(MonReadHistoryStage stage)
		{
			Rows = new List<MonStandardSqlRow>();
			Stage = stage;
		}

		public List<MonStandardSqlRow> Rows { get; }
		public MonReadHistoryStage Stage { get; }
	}

	public sealed class MonStandardSqlRow
	{
		public System.DateTime UtcTime;
		/// <summary>
		/// The reader stores a boxed double here.
		/// </summary>
		public object Value;
		public int Status;
		public int Id;
	}
}
