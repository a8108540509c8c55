namespace Briretec.Mos.Stores.DataConnectors
{
	/// <summary>
	/// Singleton PostgreSQL dialect; the private constructor forces use of Instance.
	/// </summary>
	public class MonPostgresSyntaxOptions : MonDatabaseSyntaxOptions
	{
		private MonPostgresSyntaxOptions()
		{
		}

		public override string StartIdentQuote => "\"";

		public override string EndIdentQuote => "\"";

		/// <summary>
		/// Arrays render as ARRAY[a,b].
		/// </summary>
		public override string StartArrayQuote => "ARRAY[";

		public override string EndArrayQuote => "]";

		public override string ArrayDelimiter => ",";

		public override string TextQuote => "'";

		public override string AscendingSortPhrase => "asc";

		public override string DescendingSortPhrase => "desc";

		/// <summary>
		/// Round-trip "O" format in single quotes, e.g. '2020-01-02T03:04:05.0000000Z'.
		/// </summary>
		public override string DateTimeFormat => "'{0:O}'";

		public override string LimitFormat => "limit {0}";

		public override MonLimitLocation LimitLocation => MonLimitLocation.AfterOrderBy;

		public static readonly MonPostgresSyntaxOptions Instance = new MonPostgresSyntaxOptions();
	}
}
