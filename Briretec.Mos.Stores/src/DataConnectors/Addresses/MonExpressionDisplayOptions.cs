/*
 * Immutable set of strings and formats used to render expressions: quoting, operators, literals,
 * escaping, sorting and limit syntax. Default supplies one concrete set of values.
 */
namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonExpressionDisplayOptions : IMonExpressionDisplayOptions
    {
        /// <summary>
        /// The parameter order differs from the order of the assignments below, so a positional
        /// call such as Default must follow this signature.
        /// </summary>
        public MonExpressionDisplayOptions(string startIdentifierQuote,
            string endIdentifierQuote,
            string startArrayQuote,
            string endArrayQuote,
            string arrayDelimiter,
            string textQuote,
            string equalOperator,
            string notEqualOperator,
            string andOperator,
            string orOperator,
            string greaterOperator,
            string greaterOrEqualOperator,
            string lesserOperator,
            string lesserOrEqualOperator,
            string trueLiteral,
            string falseLiteral,
            string floatFormat,
            string dateTimeFormat,
            string[] shouldBeEscaped,
            string[] escapeDelimiter,
            string ascendingSortPhrase,
            string descendingSortPhrase,
            string limitFormat,
            MonLimitLocation limitLocation,
            string longLiteral)
        {
            StartIdentQuote = startIdentifierQuote;
            EndIdentQuote = endIdentifierQuote;
            TextQuote = textQuote;
            EqualOperator = equalOperator;
            NotEqualOperator = notEqualOperator;
            AndOperator = andOperator;
            OrOperator = orOperator;
            GreaterOperator = greaterOperator;
            GreaterOrEqualOperator = greaterOrEqualOperator;
            LesserOperator = lesserOperator;
            LesserOrEqualOperator = lesserOrEqualOperator;
            TrueLiteral = trueLiteral;
            FalseLiteral = falseLiteral;
            FloatFormat = floatFormat;
            DateTimeFormat = dateTimeFormat;
            // The parameter named shouldBeEscaped is stored here, and escapeDelimiter is stored as
            // EscapeSequences.
            CharactersForEscaping = shouldBeEscaped;
            EscapeSequences = escapeDelimiter;
            AscendingSortPhrase = ascendingSortPhrase;
            DescendingSortPhrase = descendingSortPhrase;
            LimitFormat = limitFormat;
            LimitLocation = limitLocation;
            LongLiteral = longLiteral;
            StartArrayQuote = startArrayQuote;
            EndArrayQuote = endArrayQuote;
            ArrayDelimiter = arrayDelimiter;
        }

        public string StartIdentQuote { get; }

        public string EndIdentQuote { get; }

        public string StartArrayQuote { get; }

        public string EndArrayQuote { get; }

        public string ArrayDelimiter { get; }

        public string TextQuote { get; }

        public string EqualOperator { get; }

        public string NotEqualOperator { get; }

        public string AndOperator { get; }

        public string OrOperator { get; }

        public string GreaterOperator { get; }

        public string GreaterOrEqualOperator { get; }

        public string LesserOperator { get; }

        public string LesserOrEqualOperator { get; }

        public string TrueLiteral { get; }

        public string FalseLiteral { get; }

        public string FloatFormat { get; }

        public string DateTimeFormat { get; }

        /// <summary>
        /// The array is exposed as given, with no copy, so the instance shared through Default
        /// holds the same array any caller can reach.
        /// </summary>
        public string[] CharactersForEscaping { get; }

        public string[] EscapeSequences { get; }

        public string AscendingSortPhrase { get; }

        public string DescendingSortPhrase { get; }

        public string LimitFormat { get; }

        public MonLimitLocation LimitLocation { get; }

        public string LongLiteral { get; }

        /// <summary>
        /// Identifiers are left unquoted, arrays render as [a,b], and text is wrapped in single
        /// quotes. FloatFormat always shows at least one decimal digit and up to sixteen: 3 becomes
        /// "3.0", while 2.5 stays "2.5". DateTimeFormat uses the round-trip "O" pattern.
        /// LimitFormat turns 10 into "limit 10". The escaping arrays line up by position: a single
        /// quote pairs with two single quotes, and a double quote with two double quotes.
        /// </summary>
        public static readonly MonExpressionDisplayOptions Default = new MonExpressionDisplayOptions(
            string.Empty, string.Empty,
            "[", "]", ",",
            "'",
            "=", " != ",
            ", ", " or ",
            " > ", " >= ", " < ", " <= ",
            "true", "false",
            "{0:0.0###############}", "{0:O}",
            new[] {"'", "\""},
            new[] {"''", "\"\""},
            "asc", "desc",
            "limit {0}", MonLimitLocation.AfterOrderBy, "L");
    }
}
