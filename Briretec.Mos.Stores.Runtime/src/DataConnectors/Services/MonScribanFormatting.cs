/*
 * Holds a mutable copy of expression display options that Scriban templates can read and change.
 * The constructor copies every setting from a source IMonExpressionDisplayOptions, so the plain
 * strings become settable properties, while the two escaping arrays go into private fields. Those
 * fields are shared by two views: the explicit interface members hand out .NET string arrays, and
 * CharsForEscaping and EscapeSeq convert to and from Scriban ScriptArray. A change made through
 * either view is seen by the other.
 */
using System;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Scriban.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Controls how expression code skeletons are rendered.
    /// </summary>
    public class MonScribanFormatting : IMonExpressionDisplayOptions
    {
        private string[] _charactersForEscaping;
        private string[] _escapeSequences;


        /// <summary>
        /// Initializes expression building options.
        /// </summary>
        /// <param name="so">Source options for copy.</param>
        public MonScribanFormatting(IMonExpressionDisplayOptions so)
        {
            // A null source is rejected before any property is copied, so no half-filled instance
            // is built.
            if (so is null)
            {
                throw new ArgumentNullException(nameof(so));
            }


            // AscPhrase and AscendingSortPhrase start with the same source value but are separate
            // auto-properties, so setting one later leaves the other unchanged; DescPhrase and
            // DescendingSortPhrase behave the same way.
            AscPhrase = AscendingSortPhrase = so.AscendingSortPhrase;
            DescPhrase = DescendingSortPhrase = so.DescendingSortPhrase;
            StartIdentQuote = so.StartIdentQuote;
            EndIdentQuote = so.EndIdentQuote;
            StartArrayQuote = so.StartArrayQuote;
            EndArrayQuote = so.EndArrayQuote;
            ArrayDelimiter = so.ArrayDelimiter;
            TextQuote = so.TextQuote;
            EqualOperator = so.EqualOperator;
            NotEqualOperator = so.NotEqualOperator;
            AndOperator = so.AndOperator;
            OrOperator = so.OrOperator;
            GreaterOperator = so.GreaterOperator;
            GreaterOrEqualOperator = so.GreaterOrEqualOperator;
            LesserOperator = so.LesserOperator;
            LesserOrEqualOperator = so.LesserOrEqualOperator;
            TrueLiteral = so.TrueLiteral;
            FalseLiteral = so.FalseLiteral;
            FloatFormat = so.FloatFormat;
            DateTimeFormat = so.DateTimeFormat;
            // The array references from the source are stored directly; nothing here copies them.
            _charactersForEscaping = so.CharactersForEscaping;
            _escapeSequences = so.EscapeSequences;
            LimitFormat = so.LimitFormat;
            LimitLocation = so.LimitLocation;
            LongLiteral = so.LongLiteral;
        }


        public string StartIdentQuote { get; set; }
        public string EndIdentQuote { get; set; }
        public string StartArrayQuote { get; set; }
        public string EndArrayQuote { get; set; }
        public string ArrayDelimiter { get; set; }
        public string AscPhrase { get; set; }
        public string DescPhrase { get; set; }
        public string TextQuote { get; set; }
        public string EqualOperator { get; set; }
        public string NotEqualOperator { get; set; }
        public string AndOperator { get; set; }
        public string OrOperator { get; set; }
        public string GreaterOperator { get; set; }
        public string GreaterOrEqualOperator { get; set; }
        public string LesserOperator { get; set; }
        public string LesserOrEqualOperator { get; set; }
        public string TrueLiteral { get; set; }
        public string FalseLiteral { get; set; }
        public string FloatFormat { get; set; }
        public string DateTimeFormat { get; set; }


        /// <summary>
        /// Explicit implementation keeps the raw arrays off the public surface, where
        /// CharsForEscaping and EscapeSeq stand in for them.
        /// </summary>
        string[] IMonExpressionDisplayOptions.CharactersForEscaping => _charactersForEscaping;

        string[] IMonExpressionDisplayOptions.EscapeSequences => _escapeSequences;

        public string AscendingSortPhrase { get; set; }
        public string DescendingSortPhrase { get; set; }
        public string LimitFormat { get; set; }
        public MonLimitLocation LimitLocation { get; set; }
        public string LongLiteral { get; set; }


        /// <summary>
        /// Character set that will need to escape.
        /// </summary>
        public ScriptArray CharsForEscaping
        {
            get => MonScribanExtension.ToScribanArray(_charactersForEscaping);
            // Replaces the backing array with the converted one, so later reads of the interface
            // CharactersForEscaping return the new contents.
            set => _charactersForEscaping = MonScribanExtension.ToDotNetArray<string>(value);
        }


        /// <summary>
        /// Plain-text -> escaped-text mapping.
        /// </summary>
        public ScriptArray EscapeSeq
        {
            get => MonScribanExtension.ToScribanArray(_escapeSequences);
            // Same round trip as CharsForEscaping, over the field behind the interface
            // EscapeSequences.
            set => _escapeSequences = MonScribanExtension.ToDotNetArray<string>(value);
        }
    }
}
