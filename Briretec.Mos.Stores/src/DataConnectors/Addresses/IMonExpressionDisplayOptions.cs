namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// Supplies the strings used to spell expressions in one target syntax. These cover identifier,
    /// array and text quoting, operator spellings, true and false literals, float and date-time
    /// formats, escaping arrays, sort phrases, and a limit format together with its placement.
    /// </summary>
    public interface IMonExpressionDisplayOptions
    {
        /// <summary>
        /// Quotes come in start/end pairs so that a syntax can use different opening and closing
        /// characters, such as square brackets.
        /// </summary>
        string StartIdentQuote { get; }
        string EndIdentQuote { get; }
        string StartArrayQuote { get; }
        string EndArrayQuote { get; }
        string ArrayDelimiter { get; }
        string TextQuote { get; }
        string EqualOperator { get; }
        string NotEqualOperator { get; }
        string AndOperator { get; }
        string OrOperator { get; }

        string GreaterOperator { get; }
        string GreaterOrEqualOperator { get; }
        string LesserOperator { get; }
        string LesserOrEqualOperator { get; }

        string TrueLiteral { get; }
        string FalseLiteral { get; }
        string FloatFormat { get; }
        string DateTimeFormat { get; }

        string[] CharactersForEscaping { get; }
        string[] EscapeSequences { get; }

        string AscendingSortPhrase { get; }
        string DescendingSortPhrase { get; }
        string LimitFormat { get; }
        MonLimitLocation LimitLocation { get; }
        string LongLiteral { get; }
    }
}
