/*
 * Provides the Influx 2.x dialect as a single shared instance. Identifiers are unquoted, sort
 * phrases are empty, equality is rendered as ==, and dates use the round-trip "O" format with no
 * quotes.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
	public class MonInflux2XSyntaxOptions : MonDatabaseSyntaxOptions
	{
		private MonInflux2XSyntaxOptions()
		{
		}

		public override string StartIdentQuote => string.Empty;

		public override string EndIdentQuote => string.Empty;

		public override string StartArrayQuote => "[";

		public override string EndArrayQuote => "]";

		public override string ArrayDelimiter => ", ";

		public override string TextQuote => "\"";

		public override string AscendingSortPhrase => string.Empty;

		public override string DescendingSortPhrase => string.Empty;

		/// <summary>
		/// Overrides the base " = " so comparisons render as a == 1.
		/// </summary>
		public override string EqualOperator => " == ";

		public override string DateTimeFormat => "{0:O}";

		/// <summary>
		/// For example, a limit of 100 formats as "limit 100", placed after the order-by part.
		/// </summary>
		public override string LimitFormat => "limit {0}";

		public override MonLimitLocation LimitLocation => MonLimitLocation.AfterOrderBy;

		public static readonly MonInflux2XSyntaxOptions Instance = new MonInflux2XSyntaxOptions();
	}
}
