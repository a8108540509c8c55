/*
 * Parses text such as "a=1, name='x y', big=5L" into a dictionary mapping keys to typed values,
 * here a→1 (int), name→"x y" (string) and big→5 (long). MonParserState is a character-by-character
 * state machine that alternates between reading a key and reading a value, and each of these
 * passes through the stages start, unquoted or quoted read, and end. A pair is stored once both
 * its key and its value are complete, and Flush at end of input commits the last pair and rejects
 * a key left without a value. Unquoted values become bool, int or long; quoted values stay
 * strings, and a doubled quote inside them stands for one quote character.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Briretec.Common.Infrastructure.Errors;

namespace Briretec.Common.Utils
{
    public static class MonKeyValueParser
    {
        public const char TextQuote = '\'';
        public const char KeyValueDelimiter = '=';
        public const char ParameterDelimiter = ',';

        public const string LongPostfix = "L";
        public const string DoublePostfix = "d";

        private enum MonElement
        {
            Key,
            Value
        }

        private enum MonStage
        {
            Start,
            UnquotedRead,
            UnquotedEnd,
            QuotedRead,
            QuotedEnd
        }

        /// <summary>
        /// These whitespace characters are skipped before a token and end an unquoted token; inside
        /// quotes they are kept as text.
        /// </summary>
        private static readonly char[] IgnoredSymbols = { ' ', '\r', '\n', '\t', '\x0B', '\x0C' };
        /// <summary>
        /// This list applies to every unquoted key and value whatever delimiters the caller picks.
        /// Because the delimiter test comes first in ParseUnquoted, "=" can end a key, but a token
        /// that starts with a listed character, such as "=1", is rejected. A decimal point is also
        /// listed, so "1.5" unquoted fails, while "-5" is accepted.
        /// </summary>
        private static readonly char[] WrongSymbols = { '%', '!', '@', '#', '$', '%', '^', '&', '*', '?', '/', '>', '<', ',', ':', ';', '\\', '|', '}', ']', '{', '[', '~', '`', '+', '=', '.', '\"', '\'', ' ' };

        /// <summary>
        /// A new instance is created for each Parse call and holds both the scanning state and the
        /// resulting dictionary.
        /// </summary>
        private class MonParserState
        {
            public MonParserState()
            {
                PrepareToStart();
            }

            /// <summary>
            /// Adds the symbol to the buffer if it is not a wrong symbol
            /// </summary>
            private void AppendIfNoWrong(char symbol, IEnumerable<char> wrongSymbols)
            {
                // A null list, which is what quoted reads pass, disables the check so that any
                // character is kept.
                if (wrongSymbols != null)
                {
                    if (wrongSymbols.Contains(symbol))
                    {
                        switch (_element)
                        {
                            case MonElement.Key:
                                throw new ArgumentException(string.Format("The key can't contain <{0}>", symbol));
                            case MonElement.Value:
                                throw new ArgumentException(string.Format("The value can't contain <{0}>", symbol));
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
                _buffer.Add(symbol);
            }

            /// <summary>
            /// Clears the state to work with a key.
            /// </summary>
            private void PrepareToStart()
            {
                _buffer = new List<char>(5);
                _stage = MonStage.Start;
                _lastSymbol = null;
            }

            /// <summary>
            /// Converts string to object.
            /// </summary>
            /// <param name="literal">Input string</param>
            /// <param name="quoted">Was the string read inside the quotes?</param>
            /// <returns>Parsed value.</returns>
            private object ParseValue(string literal, bool quoted)
            {
                if (quoted)
                    return literal;

                if (string.IsNullOrEmpty(literal))
                    return null;

                // bool.TryParse ignores case, so "true", "True" and "TRUE" all give true.
                if (bool.TryParse(literal, out var boolValue))
                    return boolValue;

                // The suffix is matched case-insensitively, so "5L" and "5l" both give a long 5
                // even though the value fits in an int; "L" alone fails here and then fails the
                // next test too.
                if (literal.EndsWith(LongPostfix,
                    StringComparison.OrdinalIgnoreCase) &&
                    long.TryParse(
                        literal.AsSpan(0, literal.Length - 1),
                        out var longValue))
                {
                    return longValue;
                }

                object result;
                // A number without a suffix becomes an int when it fits and a long otherwise, e.g.
                // 3000000000 exceeds int.MaxValue 2147483647, so the checked cast overflows and
                // the long is kept.
                if (long.TryParse(literal, out longValue))
                {
                    try
                    {
                        result = checked((int)longValue);
                    }
                    catch (OverflowException)
                    {
                        result = longValue;
                    }
                }
                else
                {
                    // Any other unquoted word, e.g. abc, ends up here, so text values must be
                    // quoted.
                    throw new ArgumentException("The value could not be recognized <" + literal + ">");
                }

                return result;
            }

            /// <summary>
            /// Adds key or value.
            /// </summary>
            private void Accept(bool quoted)
            {
                // Only Flush can reach this with the stage still QuotedRead, so input ending
                // inside quotes, e.g. "a='abc", fails here.
                if (_stage == MonStage.QuotedRead)
                    throw new ArgumentException("Closing quotes are missing");

                // An empty buffer neither switches element nor resets the stage, so empty input
                // results in an empty dictionary, and "a=''" leaves the value unset for Flush to
                // report as missing.
                if (_buffer.Count == 0)
                    return;

                // Each accepted token flips the element, which makes keys and values alternate
                // strictly.
                switch (_element)
                {
                    case MonElement.Key:
                        _literalKey = string.Concat(_buffer);
                        _element = MonElement.Value;
                        break;
                    case MonElement.Value:
                        _literalValue = string.Concat(_buffer);
                        _element = MonElement.Key;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                if (_literalKey != null && _literalValue != null)
                {
                    // quoted describes how the value token was read, which decides whether it
                    // stays a string or is converted; a repeated key is assigned again through the
                    // indexer.
                    _parameters[_literalKey] = ParseValue(_literalValue, quoted);
                    _literalKey = null;
                    _literalValue = null;
                }

                PrepareToStart();
            }

            /// <summary>
            /// Leading whitespace is skipped. An opening quote is recognised only while reading a
            /// value, because keys pass a null quote, so a quote starting a key fails the
            /// wrong-symbol check.
            /// </summary>
            private void BeginParse(
                char symbol,
                char? quote,
                IEnumerable<char> wrongSymbols)
            {
                if (!IgnoredSymbols.Contains(symbol))
                {
                    if (symbol == quote)
                    {
                        _stage = MonStage.QuotedRead;
                        return;
                    }

                    AppendIfNoWrong(symbol, wrongSymbols);
                    _stage = MonStage.UnquotedRead;
                }
            }

            /// <summary>
            /// Whitespace after a token moves to UnquotedEnd, where only more whitespace or the
            /// delimiter may follow, so "a b=1" fails at 'b'.
            /// </summary>
            private void ParseUnquoted(
                char symbol,
                char delimiter,
                IEnumerable<char> wrongSymbols)
            {
                if (IgnoredSymbols.Contains(symbol))
                {
                    _stage = MonStage.UnquotedEnd;
                    return;
                }

                if (symbol == delimiter)
                {
                    Accept(false);
                    return;
                }

                AppendIfNoWrong(symbol, wrongSymbols);
            }

            private void ParseUnquotedEnd(char symbol, char delimiter)
            {
                if (IgnoredSymbols.Contains(symbol))
                {
                    return;
                }

                if (symbol == delimiter)
                {
                    Accept(false);
                    return;
                }

                throw new ArgumentException(string.Format("Unexpected symbol: <{0}>", symbol));
            }

            /// <summary>
            /// Inside quotes every character, including whitespace and listed symbols, is kept;
            /// only the quote character leaves this stage.
            /// </summary>
            private void ParseQuoted(char symbol, char? quote)
            {
                if (symbol == quote)
                {
                    _stage = MonStage.QuotedEnd;
                    return;
                }

                AppendIfNoWrong(symbol, null);
            }

            /// <summary>
            /// After a closing quote, only whitespace, the delimiter, or an immediately repeated
            /// quote may follow.
            /// </summary>
            private void ParseQuotedEnd(char symbol, char? quote, char delimiter)
            {
                if (IgnoredSymbols.Contains(symbol))
                {
                    return;
                }

                if (symbol == quote)
                {
                    // A quote counts as escaped only when it directly follows the closing quote,
                    // so 'it''s' yields it's, while 'a' 'b' fails because the space comes in
                    // between.
                    if (_lastSymbol != quote)
                    {
                        throw new ArgumentException(string.Format("Unexpected symbol: <{0}>", symbol));
                    }

                    AppendIfNoWrong(symbol, null);
                    _stage = MonStage.QuotedRead;
                    return;
                }


                if (symbol == delimiter)
                {
                    Accept(true);
                    return;
                }

                throw new ArgumentException(string.Format("Unexpected symbol: <{0}>", symbol));
            }

            /// <summary>
            /// Keys use the key-value delimiter and no quote; values use the text quote and the
            /// parameter delimiter. Each character is then handed to the handler for the current
            /// stage.
            /// </summary>
            public void ProcessSymbol(
                char symbol,
                char textQuote,
                char keyValueDelimiter,
                char parameterDelimiter)
            {
                char? quote;
                char delimiter;

                switch (_element)
                {
                    case MonElement.Key:
                        quote = null;
                        delimiter = keyValueDelimiter;
                        break;
                    case MonElement.Value:
                        quote = textQuote;
                        delimiter = parameterDelimiter;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                switch (_stage)
                {
                    case MonStage.Start:
                        BeginParse(
                            symbol,
                            quote,
                            WrongSymbols);
                        break;
                    case MonStage.UnquotedRead:
                        ParseUnquoted(
                            symbol,
                            delimiter,
                            WrongSymbols);
                        break;
                    case MonStage.UnquotedEnd:
                        ParseUnquotedEnd(
                            symbol,
                            delimiter);
                        break;
                    case MonStage.QuotedRead:
                        ParseQuoted(
                            symbol,
                            quote);
                        break;
                    case MonStage.QuotedEnd:
                        ParseQuotedEnd(
                            symbol,
                            quote,
                            delimiter);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // The symbol is recorded only after the handler runs, so ParseQuotedEnd compares
                // against the character that came before the current one.
                _lastSymbol = symbol;
            }

            /// <summary>
            /// End of input acts as a final delimiter, with the quoted flag taken from whether the
            /// last value closed a quote; a lone key such as "a" is accepted as a key here, and the
            /// check below then throws "The value is missing".
            /// </summary>
            public void Flush()
            {
                Accept(_stage == MonStage.QuotedEnd);
                // there are unreal sutiation except _literalKey == _literalValue == null
                if (_literalKey == null)
                {
                    if (_literalValue != null)
                    {
                        throw new SomethingWentWrongException("Unexpected behaviour: key = null, value is not null");
                    }
                    return;
                }
                if (_literalValue == null)
                {
                    throw new ArgumentException("The value is missing");
                }
            }

            public IDictionary<string, object> Parameters => _parameters;

            private char? _lastSymbol;
            private string _literalKey;
            private string _literalValue;

            private MonStage _stage;
            private MonElement _element;

            private List<char> _buffer;
            private readonly MonOrderedDictionaryWrapper<string, object> _parameters = new MonOrderedDictionaryWrapper<string, object>();
        }

        /// <summary>
        /// Feeds characters until Read returns -1, then calls Flush once, so the last pair needs no
        /// trailing delimiter.
        /// </summary>
        private static void DoReader(
            TextReader reader,
            MonParserState state,
            char textQuote,
            char keyValueDelimiter,
            char parameterDelimiter)
        {
            while (true)
            {
                var result = reader.Read();
                if (result == -1)
                    break;
                state.ProcessSymbol((char)result, textQuote, keyValueDelimiter, parameterDelimiter);
            }
            state.Flush();
        }

        /// <summary>
        /// Reads a sequence of key-value pairs from a stream.
        /// </summary>
        /// <param name="stream">Input stream.</param>
        /// <param name="textQuote">A quote for text values.</param>
        /// <param name="keyValueDelimiter">A delimiter for key and the value in one assignment.</param>
        /// <param name="parameterDelimiter">A delimiter between key-value pairs.</param>
        /// <returns>The ordered dictionary of key-value pairs.</returns>
        public static IDictionary<string, object> Parse(
            Stream stream,
            char textQuote = TextQuote,
            char keyValueDelimiter = KeyValueDelimiter,
            char parameterDelimiter = ParameterDelimiter)
        {
            // Disposing the StreamReader also closes the caller's stream.
            var state = new MonParserState();

            using (var reader = new StreamReader(stream))
            {
                DoReader(reader, state, textQuote, keyValueDelimiter, parameterDelimiter);
            }

            return state.Parameters;
        }

        /// <summary>
        /// Reads a sequence of key-value pairs from a string.
        /// </summary>
        /// <param name="text">Input string.</param>
        /// <param name="textQuote">A quote for text values.</param>
        /// <param name="keyValueDelimiter">A delimiter for key and the value in one assignment.</param>
        /// <param name="parameterDelimiter">A delimiter between key-value pairs.</param>
        /// <returns>The ordered dictionary of key-value pairs.</returns>
        public static IDictionary<string, object> Parse(
            string text,
            char textQuote = TextQuote,
            char keyValueDelimiter = KeyValueDelimiter,
            char parameterDelimiter = ParameterDelimiter)
        {
            // A null text makes StringReader throw ArgumentNullException.
            var state = new MonParserState();

            using (var reader = new StringReader(text))
            {
                DoReader(reader, state, textQuote, keyValueDelimiter, parameterDelimiter);
            }

            return state.Parameters;
        }
    }
}
