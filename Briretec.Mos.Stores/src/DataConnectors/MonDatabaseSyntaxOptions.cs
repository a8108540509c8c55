/*
 * An abstract base for the fixed, singleton syntax dialects used to render expressions. Each
 * subclass supplies its quoting, sort phrases, date format and limit clause. Comparison, boolean
 * and float settings come from MonExpressionDisplayOptions.Default. Members marked virtual can be
 * overridden per dialect, for example the equality operator or the escape tables.
 */
using System.Diagnostics.CodeAnalysis;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.DataConnectors
{
	public abstract class MonDatabaseSyntaxOptions : IMonExpressionDisplayOptions
	{
		/// <summary>
		/// LongLiteral is always null for these dialects.
		/// </summary>
		public string LongLiteral => null;

		public abstract string StartIdentQuote { get; }

		public abstract string EndIdentQuote { get; }

		public abstract string StartArrayQuote { get; }

		public abstract string EndArrayQuote { get; }

		public abstract string ArrayDelimiter { get; }

		public abstract string TextQuote { get; }

		public abstract string AscendingSortPhrase { get; }

		public abstract string DescendingSortPhrase { get; }

		/// <summary>
		/// The equality operator is padded with spaces, so "a" and "1" render as a = 1.
		/// </summary>
		public virtual string EqualOperator => " = ";

		public virtual string NotEqualOperator => MonExpressionDisplayOptions.Default.NotEqualOperator;

		public virtual string AndOperator => " and ";

		public virtual string OrOperator => MonExpressionDisplayOptions.Default.OrOperator;

		/// <summary>
		/// These members are not virtual, so every subclass shares the default comparison and
		/// boolean literals.
		/// </summary>
		public string GreaterOperator => MonExpressionDisplayOptions.Default.GreaterOperator;

		public string GreaterOrEqualOperator => MonExpressionDisplayOptions.Default.GreaterOrEqualOperator;

		public string LesserOperator => MonExpressionDisplayOptions.Default.LesserOperator;

		public string LesserOrEqualOperator => MonExpressionDisplayOptions.Default.LesserOrEqualOperator;

		public string TrueLiteral => MonExpressionDisplayOptions.Default.TrueLiteral;

		public string FalseLiteral => MonExpressionDisplayOptions.Default.FalseLiteral;

		public virtual string FloatFormat => MonExpressionDisplayOptions.Default.FloatFormat;

		public abstract string DateTimeFormat { get; }

		/// <summary>
		/// LimitFormat is a composite format string whose {0} receives the row count. LimitLocation
		/// says where the clause goes in the query.
		/// </summary>
		public abstract string LimitFormat { get; }

		public abstract MonLimitLocation LimitLocation { get; }

		public virtual string[] CharactersForEscaping => MonExpressionDisplayOptions.Default.CharactersForEscaping;

		public virtual string[] EscapeSequences => MonExpressionDisplayOptions.Default.EscapeSequences;
	}
}
