/*
 * Provides a JSON dialect for REST bodies as a single shared instance. Identifiers become JSON
 * keys, text and dates become JSON strings, and escaping follows JSON rules. There are no sort
 * phrases and no limit clause.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
	public class MonRestJsonSyntaxOptions : MonDatabaseSyntaxOptions
	{
		private MonRestJsonSyntaxOptions()
		{
		}

		public override string StartIdentQuote => "\"";

		/// <summary>
		/// The closing quote includes the colon, so an identifier name renders as "name": ready for
		/// a value.
		/// </summary>
		public override string EndIdentQuote => "\":";

		public override string StartArrayQuote => "[";

		public override string EndArrayQuote => "]";

		public override string ArrayDelimiter => ",";

		public override string TextQuote => "\"";

		/// <summary>
		/// The sort phrases and LimitFormat are null rather than empty.
		/// </summary>
		public override string AscendingSortPhrase => null;

		public override string DescendingSortPhrase => null;

		/// <summary>
		/// Dates render as double-quoted JSON strings.
		/// </summary>
		public override string DateTimeFormat => "\"{0:O}\"";

		public override string LimitFormat => null;

		public override MonLimitLocation LimitLocation => MonLimitLocation.AfterOrderBy;

		/// <summary>
		/// This array and EscapeSequences are read as parallel arrays: the character at each index
		/// is replaced by the sequence at the same index. For example, a newline becomes \n and a
		/// double quote becomes \". A new array is created on each access.
		/// </summary>
		public override string[] CharactersForEscaping => new[]{"\b", "\f", "\n", "\r", "\t", "\"", "\\"};

		public override string[] EscapeSequences => new[]{"\\b", "\\f", "\\n", "\\r", "\\t", "\\\"", "\\\\"};

		public static readonly MonRestJsonSyntaxOptions Instance = new MonRestJsonSyntaxOptions();
	}
}
