/*
 * A settable syntax dialect, used for ODBC channels whose quoting, date and limit settings come
 * from configuration. Six properties can be changed; everything else is fixed or taken from
 * MonExpressionDisplayOptions.Default. The defaults are square-bracket identifiers, single-quoted
 * text, dates wrapped in # and a "top n" clause after select. ExcelSyntax, PostgresSyntax and
 * SqliteSyntax are preset static instances.
 */
using System.Diagnostics.CodeAnalysis;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.DataConnectors
{
	public class MonMutableSyntaxOptions : IMonExpressionDisplayOptions
	{
		public const string DefaultStartIdentQuote = "[";
		public const string DefaultEndIdentQuote = "]";
		public const string DefaultTextQuote = "'";
		public const string DefaultDateTimeFormat = "#{0:yyyy-MM-dd HH:mm:ss}#";
		public const string DefaultLimitFormat = "top {0}";
		public const MonLimitLocation DefaultLimitLocation = MonLimitLocation.AfterSelect;

		/// <summary>
		/// Uses every default. It is exposed as the concrete type, so its setters are reachable,
		/// and a change affects every user of this shared field.
		/// </summary>
		public static readonly MonMutableSyntaxOptions ExcelSyntax = new MonMutableSyntaxOptions();

		/// <summary>
		/// PostgresSyntax and SqliteSyntax are built from identical arguments. This preset differs
		/// from MonPostgresSyntaxOptions.Instance, which renders dates with the "O" format and
		/// arrays as ARRAY[...].
		/// </summary>
		public static readonly IMonExpressionDisplayOptions PostgresSyntax = new MonMutableSyntaxOptions(
			"\"", "\"", "'", "'{0:yyyy-MM-dd HH:mm:ss.fff}'", "limit {0}", MonLimitLocation.AfterOrderBy);

		public static readonly IMonExpressionDisplayOptions SqliteSyntax = new MonMutableSyntaxOptions(
			"\"", "\"", "'", "'{0:yyyy-MM-dd HH:mm:ss.fff}'", "limit {0}", MonLimitLocation.AfterOrderBy);

		public string StartIdentQuote { get; set; } = DefaultStartIdentQuote;

		public string EndIdentQuote { get; set; } = DefaultEndIdentQuote;

		public string TextQuote { get; set; } = DefaultTextQuote;

		/// <summary>
		/// Format arguments: {0} - DateTime value with expected be an argument;
		/// </summary>
		public string DateTimeFormat { get; set; } = DefaultDateTimeFormat;

		/// <summary>
		/// format arguments {0} - limit count
		/// </summary>
		public string LimitFormat { get; set; } = DefaultLimitFormat;

		public MonLimitLocation LimitLocation { get; set; } = DefaultLimitLocation;

		/// <summary>
		/// Leaves every settable property at its Default constant.
		/// </summary>
		public MonMutableSyntaxOptions()
		{
		}

		/// <summary>
		/// Assigns all six settable values as given, with no validation. These are the same six
		/// fields ShouldDropEntry compares for ODBC channels.
		/// </summary>
		public MonMutableSyntaxOptions(string startIdentQuote, string endIdentQuote, string textQuote, string dateTimeFormat, string limitFormat, MonLimitLocation limitLocation)
		{
			StartIdentQuote = startIdentQuote;
			EndIdentQuote = endIdentQuote;
			TextQuote = textQuote;
			DateTimeFormat = dateTimeFormat;
			LimitFormat = limitFormat;
			LimitLocation = limitLocation;
		}

		/// <summary>
		/// These members are fixed whatever the settable values are. Arrays render bare with a
		/// comma delimiter, for example 1,2,3.
		/// </summary>
		public string AscendingSortPhrase => "asc";

		public string DescendingSortPhrase => "desc";

		public string StartArrayQuote => string.Empty;

		public string EndArrayQuote => string.Empty;

		public string ArrayDelimiter => ",";

		public virtual string EqualOperator => " = ";

		public virtual string NotEqualOperator => MonExpressionDisplayOptions.Default.NotEqualOperator;

		public virtual string AndOperator => " and ";

		public virtual string OrOperator => MonExpressionDisplayOptions.Default.OrOperator;

		public string GreaterOperator => MonExpressionDisplayOptions.Default.GreaterOperator;

		public string GreaterOrEqualOperator => MonExpressionDisplayOptions.Default.GreaterOrEqualOperator;

		public string LesserOperator => MonExpressionDisplayOptions.Default.LesserOperator;

		public string LesserOrEqualOperator => MonExpressionDisplayOptions.Default.LesserOrEqualOperator;

		public string TrueLiteral => MonExpressionDisplayOptions.Default.TrueLiteral;

		public string FalseLiteral => MonExpressionDisplayOptions.Default.FalseLiteral;

		public virtual string FloatFormat => MonExpressionDisplayOptions.Default.FloatFormat;

		public virtual string[] CharactersForEscaping => MonExpressionDisplayOptions.Default.CharactersForEscaping;

		public virtual string[] EscapeSequences => MonExpressionDisplayOptions.Default.EscapeSequences;

		[SuppressMessage("ReSharper", "ConvertToAutoPropertyWhenPossible")]
		public string LongLiteral => null;
	}
}
