using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using MoreLinq;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// Usefull methods for <see cref="string" />s
    /// </summary>
    public static class MonStringUtils
    {
        /// <summary>
        /// Max string length
        /// </summary>
        public const int MAX_LENGTH = 512;

        /// <summary>
        /// Illegal characters in names.
        /// </summary>
        public const string ILLEGAL_CHARACTERS = "%!@#$%^&*?/><,:;'\\|}]{[~`+=/.";

        /// <summary>
        /// Separator character for element in array
        /// </summary>
        public const string ELEMENT_SEPARATOR = ";";

        /// <summary>
        /// Start character for start delimiter of array
        /// </summary>
        public const string START_ARRAY = "[";

        /// <summary>
        /// Start character for end delimiter of array
        /// </summary>
        public const string END_ARRAY = "]";

        /// <summary>
        /// Compute a name template based on an input name. e.g For input "item123", there should be prefix of "item"
        /// </summary>
        /// <remarks>
        /// If the last character in the name is numeric, then find the portion of string without the trailing number
        /// <br/>
        /// <param name="name">The name to search.</param>
        /// <returns>The name template portion of the input name.</returns>
        /// <exception cref="ArgumentNullException">Gets thrown if name is null.</exception>
        /// </remarks>
        public static string ExtractNameTemplate(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Trailing digits are stripped from the end. For example, "item123" becomes "item". A
            // name of only digits, or an empty name, is returned unchanged.
            for (var i = name.Length - 1; i >= 0; i--)
            {
                if (!int.TryParse(name[i].ToString(CultureInfo.InvariantCulture), out _))
                {
                    return name.Substring(0, i + 1);
                }
            }

            return name;
        }

        /// <summary>
        /// Apply a supplied <see cref="string.Format(string,object[])" /> to a supplied format string
        /// </summary>
        /// <param name="format">Format string to apply</param>
        /// <param name="result">Result string if apply succeeded</param>
        /// <param name="args">Arguments for formating <paramref name="result" /></param>
        /// <returns>Indication if format was successfully applied</returns>
        public static bool TryApplyStringFormat(string format, out string result, params object[] args)
        {
            result = null;

            try
            {
                // On failure, result stays null. A null format or args raises
                // ArgumentNullException, and a bad placeholder raises FormatException. Exceptions
                // thrown from an argument's ToString are not caught.
                result = string.Format(format, args);
                return true;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds a string between two delimiter strings
        /// </summary>
        public static string GetStringInBetween(string strBegin,
            string strEnd,
            StringComparison comp, 
            string strSource, 
            bool includeBegin = false,
            bool includeEnd = false)
        {
            string[] result = { string.Empty, string.Empty };

            var iIndexOfBegin = strSource.IndexOf(strBegin, comp);

            if (iIndexOfBegin != -1)
            {
                // include the Begin string if desired
                if (includeBegin) iIndexOfBegin -= strBegin.Length;

                // With includeBegin, the cut starts at the match itself, so the result begins with
                // strBegin. The end search then runs on the text that follows this cut.
                strSource = strSource.Substring(iIndexOfBegin + strBegin.Length);
                
                // Only the first strEnd after the first strBegin is used. If strEnd is missing, an
                // empty string is returned.
                var iEnd = strSource.IndexOf(strEnd, comp);
                if (iEnd != -1)
                {
                    // include the End string if desired
                    if (includeEnd) iEnd += strEnd.Length;

                    result[0] = strSource.Substring(0, iEnd);

                    // advance beyond this segment
                    if (iEnd + strEnd.Length < strSource.Length)
                        result[1] = strSource.Substring(iEnd + strEnd.Length);
                }
            }
            else
                // stay where we are
                result[1] = strSource;

            return result[0];
        }

        /// <summary>
        /// Return string at the specific index positions in string
        /// </summary>
        /// <param name="str">String to search in</param>
        /// <param name="startIndex">Start index position</param>
        /// <param name="endIndex">End index position</param>
        /// <returns>Extracted string</returns>
        public static string GetStringInBetween(string str, int startIndex, int endIndex)
        {
            var builder = new List<char>();
            // Both indices are inclusive. For example, "abcdef" with 1 and 3 gives "bcd". If
            // startIndex is greater than endIndex the result is empty, and endIndex must be below
            // str.Length.
            for (var i = 0; i <= endIndex; i++)
            {
                if (i >= startIndex && i <= endIndex)
                {
                    builder.Add(str[i]);
                }
            }
            return new string(builder.ToArray());
        }


        /// <summary>
        /// Separates the specified <see cref="StringBuilder"/> into a multiline array omiting any empty lines, using any combination of linebreaks("\r\n","\r","\n") as a line break delimiter
        /// </summary>
        /// <param name="sb">StringsBuilder to read source lines from</param>
        /// <param name="options">Used to specify the Split string options in calls to <see cref="string.Split(char[])"/> or  <see cref="string.Split(string[], StringSplitOptions)"/></param>
        /// <returns>Array of seperated string lines</returns>
        public static string[] SplitToLines(StringBuilder sb, StringSplitOptions options = StringSplitOptions.RemoveEmptyEntries)
        {
            // "\r\n" is listed before "\r" and "\n", so a CRLF counts as one break. This matters
            // when options keep empty entries.
            return sb.ToString().Split(new[] {"\r\n", "\r", "\n"}, options);
        }

        /// <summary>
        /// Convert an iterable Array into a string representation
        /// </summary>
        /// <example>
        /// [element1,element2,element3]
        /// </example>
        /// <param name="array">Iterable array</param>
        /// <param name="useBoundMarkers">Indication if markers should be used</param>
        /// <param name="startMarker">Starter marker</param>
        /// <param name="endMarker">End marker</param>
        /// <param name="separator">Character separator between elements. Format will look like this [element1;element2;...]</param>
        /// <returns>String representation of the elements</returns>
        public static string ArrayToString(Array array, bool useBoundMarkers = true, string startMarker = START_ARRAY, string endMarker = END_ARRAY, string separator = ELEMENT_SEPARATOR)
        {
            var output = string.Empty;

            if (useBoundMarkers)
                output += startMarker;

            foreach (var item in array)
                output += item + separator;

            // Only the trailing separator is removed. For example, elements 1, 2 and 3 give
            // "[1;2;3]", and an empty array gives "[]". Null elements add nothing between
            // separators.
            if (output.IndexOf(separator, StringComparison.Ordinal) != -1)
                output = output.Remove(output.LastIndexOf(separator, StringComparison.Ordinal), separator.Length);

            if (useBoundMarkers)
                output += endMarker;

            return output;
        }

        /// <summary>
        /// Convert a formatted sting representation into an array
        /// </summary>
        /// <param name="input">Formatted string representation of elements. Format should look like this [element1;element2;...]</param>
        /// <param name="result">Iterable array collection of string</param>
        /// <param name="startMarker">Starter marker</param>
        /// <param name="endMarker">End marker</param>
        /// <param name="separator">Character separator between elements</param>
        /// <returns>Indication if parsing was successful</returns>
        public static bool TryParseArray(string input, out Array result, string startMarker = START_ARRAY, string endMarker = END_ARRAY, string separator = ELEMENT_SEPARATOR)
        {
            var trimInput = input.Trim();
            // Surrounding whitespace is ignored. A null input throws here, because Trim is called
            // on it.
            if (trimInput.StartsWith(startMarker, StringComparison.OrdinalIgnoreCase) && trimInput.EndsWith(endMarker, StringComparison.OrdinalIgnoreCase))
            {
                // Brackets and separators are all treated as split points, and empty entries are
                // dropped. For example, "[a;;b]" gives a and b, and "[]" gives an empty array
                // while still returning true.
                var tempArray = trimInput.Split(new[] { startMarker, endMarker, separator }, StringSplitOptions.RemoveEmptyEntries);

                var collection = new List<string>();
                collection.AddRange(tempArray);

                // The resulting array always holds strings, whatever the element type was before
                // conversion.
                result = collection.ToArray();
                return true;
            }

            // Failed to parse the array from input
            result = null;
            return false;
        }

        /// <summary>
        /// Ensures the first character of the string is lowercase
        /// </summary>
        /// <param name="input">The sting to apply lowercase on first letter on</param>
        /// <returns>String with first character lowercased</returns>
        public static string ToLowerFirstChar(this string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            // Only the first character changes, using invariant culture, and the rest is kept as
            // is.
            return Char.ToLowerInvariant(input[0]) + input.Substring(1);
        }

        /// <summary>
        /// Ensures the first character of the string is uppercase
        /// </summary>
        /// <param name="input">The sting to apply uppercase on first letter on</param>
        /// <returns>String with first character uppercased</returns>
        public static string ToUpperFirstChar(this string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            // Only the first character changes, using invariant culture, and the rest is kept as
            // is.
            return Char.ToUpperInvariant(input[0]) + input.Substring(1);
        }

        /// <summary>
        /// Returns an enumerator of the <see cref="ReadOnlyMemory{Char}"/> quoted tokens with the defined quote symbol.
        /// </summary>
        /// <param name="text">The text to parse</param>
        /// <param name="quoteSymbol">The opening/closing quote symbol</param>
        /// <param name="escapeSymbol">The escape character symbol</param>
        /// <param name="ignoreQuoteSymbol">The character to ignore all characters in between, can be null</param>
        /// <returns>An enumerator over quoted tokens</returns>
        public static IEnumerable<(int index, int length, ReadOnlyMemory<char> token)> GetQuotedText(this string text, char quoteSymbol, char escapeSymbol, char? ignoreQuoteSymbol)
        {
            // A null string becomes empty memory here, so nothing is yielded instead of throwing.
            return GetQuotedText(text.AsMemory(), quoteSymbol, escapeSymbol, ignoreQuoteSymbol);
        }

        /// <summary>
        /// Returns an enumerator of the <see cref="ReadOnlyMemory{Char}"/> quoted tokens with the defined quote symbol.
        /// </summary>
        /// <param name="text">The text to parse</param>
        /// <param name="quoteSymbol">The opening/closing quote symbol</param>
        /// <param name="escapeSymbol">The escape character symbol</param>
        /// <param name="ignoreQuoteSymbol">The character to ignore all characters in between, can be null</param>
        /// <returns>An enumerator over quoted tokens</returns>
        public static IEnumerable<(int index, int length, ReadOnlyMemory<char> token)> GetQuotedText(this ReadOnlyMemory<char> text, char quoteSymbol, char escapeSymbol, char? ignoreQuoteSymbol)
        {
            int? lastQuote = null;
            var quoted = false;
            for (var index = 0; index < text.Length; index++)
            {
                var c = text.Span[index];
                // Only the single preceding character is checked, so an escape symbol that is
                // itself escaped still counts as escaping the next quote.
                var escaped = index > 0 && text.Span[index - 1] == escapeSymbol;
                // A null ignore symbol never equals a char, so the ignored-region logic switches
                // off. Inside an ignored region, quote symbols are not treated as quotes.
                if (c == ignoreQuoteSymbol)
                {
                    if (!escaped)
                        quoted = !quoted;
                    continue;
                }

                if (c != quoteSymbol || escaped || quoted) continue;
                if (lastQuote is null)
                {
                    // Opening quoted text
                    lastQuote = index;
                    continue;
                }

                // Closing quoted text
                var len = (index - lastQuote.Value) + 1;
                // The token includes both quote characters. For example, in a "bc" d with '"' it
                // yields index 2, length 4 and the text "bc" with its quotes.
                yield return (lastQuote.Value, len, text.Slice(lastQuote.Value, len));
                lastQuote = null;
            }

            // This runs only after all earlier tokens have been yielded, because the iterator is
            // lazy. An unclosed ignored region does not throw.
            if (lastQuote != null)
                throw new ArgumentException($"The last closing character {quoteSymbol} can't be found");
        }
        /// <summary>
        /// Split a <see cref="ReadOnlyMemory{Char}" /> with a certain index into left and right string slices
        /// </summary>
        /// <param name="text">Input string</param>
        /// <param name="index">Index</param>
        /// <param name="trim">Indication if left and right slice should be trimmed</param>
        public static (ReadOnlyMemory<char> left, ReadOnlyMemory<char> right) SplitAt(this ReadOnlyMemory<char> text, int index, bool trim)
        {
            // The character at index goes to neither side. Index must lie within the text, and
            // index at the last position gives an empty right side.
            var left = text.Slice(0, index);
            var right = text.Slice(index + 1);
            if (trim)
                return (left.Trim(), right.Trim());
            return (left, right);
        }

        /// <summary>
        /// Splits a <see cref="string" /> by the last occurrance of a <see cref="char" />
        /// </summary>
        /// <param name="text">Input string to split</param>
        /// <param name="delimiter">Delimiter character to use to split left and right part</param>
        /// <param name="trim">Indication if left and right slice should be trimmed</param>
        /// <param name="split">Splitted <see cref="ReadOnlyMemory{Char}" /></param>
        /// <returns>Indication if string was split</returns>
        public static bool SplitByLast(this string text, char delimiter, bool trim, out (ReadOnlyMemory<char> left, ReadOnlyMemory<char> right) split)
        {
            return text.AsMemory().SplitByLast(delimiter, trim, out split);
        }

        /// <summary>
        /// Splits a <see cref="string" /> by the last occurrance of a <see cref="char" />
        /// </summary>
        /// <param name="text">Input string to split</param>
        /// <param name="delimiter">Delimiter character to use to split left and right part</param>
        /// <param name="trim">Indication if left and right slice should be trimmed</param>
        /// <param name="split">Splitted <see cref="ReadOnlyMemory{Char}" /></param>
        /// <returns>Indication if string was split</returns>
        public static bool SplitByLast(this ReadOnlyMemory<char> text, char delimiter, bool trim, out (ReadOnlyMemory<char> left, ReadOnlyMemory<char> right) split)
        {
            // When the delimiter occurs more than once, the left side keeps the earlier ones. For
            // example, "a.b.c" split on '.' gives "a.b" and "c".
            var idx = text.Span.LastIndexOf(delimiter);
            if (idx == -1)
            {
                // When there is no delimiter, the whole text goes to the left side, the right side
                // is empty and false is returned.
                split.left = trim ? text.Trim() : text;
                split.right = ReadOnlyMemory<char>.Empty;
                return false;
            }
            split = SplitAt(text, idx, trim);
            return true;
        }

        /// <summary>
        /// Splits a <see cref="string" /> by the first occurrance of a <see cref="char" />
        /// </summary>
        /// <param name="text">Input string to split</param>
        /// <param name="delimiters">Delimiter characters to use to split left and right part</param>
        /// <param name="trim">Indication if left and right slice should be trimmed</param>
        /// <param name="split">Splitted <see cref="ReadOnlyMemory{Char}" /></param>
        /// <returns>Indication if string was split</returns>
        public static bool SplitByFirst(this string text, char[] delimiters, bool trim, out (ReadOnlyMemory<char> left, ReadOnlyMemory<char> right) split)
        {
            return text.AsMemory().SplitByFirst(delimiters, trim, out split);
        }

        /// <summary>
        /// Splits a <see cref="string" /> by the first occurrance of a <see cref="char" />
        /// </summary>
        /// <param name="text">Input string to split</param>
        /// <param name="delimiter">Delimiter characters to use to split left and right part</param>
        /// <param name="trim">Indication if left and right slice should be trimmed</param>
        /// <param name="split">Splitted <see cref="ReadOnlyMemory{Char}" /></param>
        /// <returns>Indication if string was split</returns>
        public static bool SplitByFirst(this string text, char delimiter, bool trim, out (ReadOnlyMemory<char> left, ReadOnlyMemory<char> right) split)
        {
            // ToEnumerable wraps the single delimiter into a one-element sequence for the shared
            // overload.
            return text.AsMemory().SplitByFirst(delimiter.ToEnumerable(), trim, out split);
        }

        /// <summary>
        /// Splits a <see cref="string" /> by the first occurrance of a <see cref="char" />
        /// </summary>
        /// <param name="text">Input string to split</param>
        /// <param name="delimiter">Delimiter character to use to split left and right part</param>
        /// <param name="trim">Indication if left and right slice should be trimmed</param>
        /// <param name="split">Splitted <see cref="ReadOnlyMemory{Char}" /></param>
        /// <returns>Indication if string was split</returns>
        public static bool SplitByFirst(this ReadOnlyMemory<char> text, char delimiter, bool trim, out (ReadOnlyMemory<char> left, ReadOnlyMemory<char> right) split)
        {
            return text.SplitByFirst(delimiter.ToEnumerable(), trim, out split);
        }

        /// <summary>
        /// Splits a <see cref="ReadOnlyMemory{Char}" /> by the first occurrance of a <see cref="char" />
        /// </summary>
        /// <param name="text">Input string to split</param>
        /// <param name="delimiters">Delimiter characters to use to split left and right part</param>
        /// <param name="trim">Indication if left and right slice should be trimmed</param>
        /// <param name="split">Splitted <see cref="ReadOnlyMemory{Char}" /></param>
        /// <returns>Indication if string was split</returns>
        public static bool SplitByFirst(this ReadOnlyMemory<char> text, IEnumerable<char> delimiters, bool trim, out (ReadOnlyMemory<char> left, ReadOnlyMemory<char> right) split)
        {
            if (delimiters == null) throw new ArgumentNullException(nameof(delimiters));

            // Delimiters are tried in the order given, not by position in the text, so the first
            // delimiter that occurs anywhere wins. For example, "a,b;c" with ';' then ',' splits
            // into "a,b" and "c".
            foreach (var delimiter in delimiters)
            {
                var idx = text.Span.IndexOf(delimiter);
                if (idx == -1)
                    continue;
                split = SplitAt(text, idx, trim);
                return true;
            }

            split.left = trim ? text.Trim() : text;
            split.right = ReadOnlyMemory<char>.Empty;
            return false;
        }

        /// <summary>
        /// Split <see cref="string"/> by character delimiter. Defaults to ignore whitespaces and empty entries.
        /// </summary>
        /// <param name="input">Input <see cref="string"/> to split</param>
        /// <param name="delimiter">The <see cref="char"/> delimiter to split by</param>
        /// <param name="autotrim">Automatically trim each split entry and omit it from the enumeration</param>
        /// <param name="skipEmptyEntries">Skip empty entries defined in the enumeration</param>
        /// <returns>Enumerator over split sequence</returns>
        public static IEnumerable<ReadOnlyMemory<char>> SplitEx(this string input, char delimiter, bool autotrim, bool skipEmptyEntries)
        {
            return input.AsMemory().SplitEx(delimiter, autotrim, skipEmptyEntries);
        }

        /// <summary>
        /// Split <see cref="string"/> by character delimiter. Defaults to ignore whitespaces and empty entries.
        /// </summary>
        /// <param name="input">Input <see cref="string"/> to split</param>
        /// <param name="delimiter">The delimiter to split by</param>
        /// <param name="autotrim">Automatically trim each split entry and omit it from the enumeration</param>
        /// <param name="skipEmptyEntries">Skip empty entries defined in the enumeration</param>
        /// <returns>Enumerator over split sequence</returns>
        public static IEnumerable<ReadOnlyMemory<char>> SplitEx(this ReadOnlyMemory<char> input, char delimiter, bool autotrim, bool skipEmptyEntries)
        {
            // The sequence is lazy. For example, "a,,b," gives a, b with skipEmptyEntries, and a,
            // empty, b, empty without it. An empty input gives one empty entry unless empty
            // entries are skipped.
            var remaining = input;
            do
            {
                var idx = remaining.Span.IndexOf(delimiter);
                if (idx == -1)
                {
                    // returns not found, add last part of remaining memory string
                    var last = remaining;
                    if (autotrim)
                        last = last.Trim();
                    if (skipEmptyEntries && last.Length == 0)
                        yield break;
                    yield return last;
                    yield break;
                }

                var part = remaining.Slice(0, idx);
                if (autotrim)
                    part = part.Trim();
                // Trimming happens before the emptiness test, so with autotrim an entry of only
                // whitespace counts as empty.
                remaining = remaining.Slice(idx + 1);
                if (!skipEmptyEntries || part.Length != 0)
                    yield return part;
            } while (true);
        }

        /// <summary>
        /// Gets an index of the first occurrence of a specified value in a span starting searching at a specified offset.
        /// </summary>
        /// <param name="input">Input <see cref="string"/></param>
        /// <param name="offset">Offset to start search</param>
        /// <param name="value">Value to search</param>
        /// <param name="comparisonType">Comparison type for searching</param>
        /// <returns>The index of the first occurrence of the specified value, if found; otherwise, -1.</returns>
        public static int IndexOfFrom(this ReadOnlySpan<char> input, int offset, string value, StringComparison comparisonType)
        {
            // The offset may equal the input length and then gives -1. A larger offset throws. The
            // returned index is relative to the whole input, not to the slice.
            var idx = input.Slice(offset).IndexOf(value, comparisonType);
            if (idx == -1)
                return -1;
            return offset + idx;
        }

        /// <summary>
        /// Returns an enumerator of the <see cref="ReadOnlyMemory{Char}"/> quoted tokens with the defined quote symbol.
        /// </summary>
        /// <param name="text">The text to parse</param>
        /// <param name="startQuote">The opening quote symbol</param>
        /// <param name="endQuote">The closing quote symbol</param>
        /// <returns>An enumerator over quoted tokens</returns>
        public static IEnumerable<(int index, int length, ReadOnlyMemory<char> token)> GetQuotedToken(this ReadOnlyMemory<char> text, string startQuote, string endQuote)
        {
            if (string.IsNullOrEmpty(startQuote))
                throw new ArgumentException(nameof(startQuote));
            if (string.IsNullOrEmpty(endQuote))
                throw new ArgumentException(nameof(endQuote));
            var idx = 0;
            var opening = true;
            int? lastQuote = null;
            do
            {
                // The search alternates strictly between start and end markers, so a second start
                // marker before an end marker is not treated as nesting.
                var quote = opening ? startQuote : endQuote;
                var quoteIdx = text.Span.IndexOfFrom(idx, quote, StringComparison.Ordinal);
                // Return not found if there is no more quoting symbol defined.
                if (quoteIdx == -1)
                    yield break;
                if (opening)
                {
                    // Just store the quoting position to indicate a opening quote
                    lastQuote = quoteIdx;
                }
                else
                {
                    // Returning a closing literal.
                    yield return (lastQuote.Value, (quoteIdx + quote.Length) - lastQuote.Value, text.Slice(lastQuote.Value + startQuote.Length, (quoteIdx - lastQuote.Value) - startQuote.Length));
                }

                opening = !opening;
                // The next search starts after the whole marker, so the same character can serve
                // as both start and end marker, as with "'".
                idx = quoteIdx + quote.Length;
            } while (idx < text.Length);
        }

        /// <summary>
        /// Returns an enumerator of the <see cref="string"/> quoted tokens with the defined quote symbol.
        /// </summary>
        /// <param name="text">The text to parse</param>
        /// <param name="startQuote">The opening quote symbol</param>
        /// <param name="endQuote">The closing quote symbol</param>
        /// <returns>An enumerator over quoted tokens</returns>
        public static IEnumerable<(int index, int length, ReadOnlyMemory<char> token)> GetQuotedToken(this string text, string startQuote, string endQuote)
        {
            return text.AsMemory().GetQuotedToken(startQuote, endQuote);
        }

        /// <summary>
        /// Apply escape sequence to a <see cref="string"/>
        /// </summary>
        /// <param name="input">String to escape</param>
        /// <param name="charactersForEscaping">Characters to check for</param>
        /// <param name="escapeSequences">Escape sequences matching eacht position in <see paramref="charactersForEscaping"/></param>
        /// <returns>Applied escaping <see cref="string"/></returns>
        public static string EscapeText(string input, string[] charactersForEscaping, string[] escapeSequences)
        {
            if (charactersForEscaping == null)
                throw new ArgumentNullException(nameof(charactersForEscaping));
            if (escapeSequences == null)
                throw new ArgumentNullException(nameof(escapeSequences));
            if (charactersForEscaping.Length < escapeSequences.Length)
                throw new ArgumentException("Incorrect length of the escape character array");
            if (input == null)
                return null;

            var i = 0;
            StringBuilder sb = null;
            while (i < input.Length)
            {
                var found = false;
                // Entries are tried in array order at each position and the first full match wins.
                // When one sequence is a prefix of another, the longer one must come first to ever
                // match.
                foreach (var (idx, c) in charactersForEscaping.Index())
                {
                    var esc = escapeSequences[idx];
                    // Null or empty patterns and empty replacements are skipped, so they neither
                    // match nor stop the scan.
                    if (string.IsNullOrEmpty(c) || string.IsNullOrEmpty(esc))
                        continue;
                    int j;
                    for (j = 0; j < c.Length; j++)
                    {
                        if (i + j >= input.Length || input[i + j] != c[j])
                            break;
                    }

                    if (j != c.Length)
                        continue;
                    
                    found = true;
                    // The builder is created only on the first match, and the untouched prefix is
                    // copied then. When nothing matches, the same input instance is returned and
                    // nothing is allocated.
                    if (sb == null)
                    {
                        sb = new StringBuilder(input.Length + esc.Length);
                        if (i > 0)
                            sb.Append(input.AsSpan(0, i));
                    }

                    sb.Append(esc);
                    // The position skips past the matched input, so the emitted escape text is
                    // never scanned again and cannot be escaped twice.
                    i += c.Length;
                    break;
                }

                if (found)
                    continue;
                
                sb?.Append(input[i]);
                i++;
            }

            return sb?.ToString() ?? input;
        }

        /// <summary>
        /// Count occurrences in a string with a specified limit and a defined string comparison
        /// </summary>
        /// <param name="text">Input text to count</param>
        /// <param name="value">Value within text to count</param>
        /// <param name="limit">Maximum number for limiting count</param>
        /// <param name="comparison">String comparions to use for matching value</param>
        /// <returns>Count of occurrences</returns>
        /// <exception cref="ArgumentOutOfRangeException">If limit is equal or less then 0.</exception>
        public static int CountSubstring(this string text, string value, int limit = int.MaxValue, StringComparison comparison = StringComparison.Ordinal)
        {
            // Checked before the null test, so a non-positive limit throws even when the text is
            // null.
            if (limit <= 0)
                throw new ArgumentOutOfRangeException(nameof(limit), "Limit must be greater than zero");
            if (text == null)
                return 0;

            var cnt = 0;
            // Matches do not overlap, because each search resumes after the previous match. For
            // example, "aaaa" contains "aa" 2 times.
            for (var idx = text.IndexOf(value, 0, comparison); idx != -1; idx = text.IndexOf(value, idx + value.Length, comparison))
            {
                cnt++;

                // Counting stops once the limit is reached, so the result never exceeds the limit.
                if (cnt == limit)
                    break;
            }

            return cnt;
        }

        /// <summary>
        /// Get a string representation from a <see cref="MemoryStream" />
        /// </summary>
        /// <param name="leaveOpen">
        /// True to leave object store open if new <see cref="StreamReader" /> is created internally. <see cref="StreamReader" /> can
        /// only leave open if the encoding argument is specified.
        /// </param>
        public static string StreamToString(this MemoryStream memoryStream, bool leaveOpen)
        {
            return memoryStream.StreamToString(leaveOpen, Encoding.UTF8);
        }

        /// <summary>
        /// Get a string representation from a <see cref="MemoryStream" />
        /// </summary>
        /// <param name="leaveOpen">
        /// True to leave object store open if new <see cref="StreamReader" /> is created internally. <see cref="StreamReader" /> can
        /// only leave open if the encoding argument is specified.
        /// </param>
        /// <param name="encoding">Encoding used for decoding the stream</param>
        public static string StreamToString(this MemoryStream memoryStream, bool leaveOpen, Encoding encoding)
        {
            // Reading always starts from the beginning, whatever the current position is, and the
            // position ends up at the end of the stream.
            memoryStream.Position = 0;
            // With detection on, a byte order mark in the stream overrides the given encoding. A
            // buffer size of -1 selects the default size. When leaveOpen is false, disposing the
            // reader also disposes the stream.
            using var reader = new StreamReader(memoryStream, encoding, true, -1, leaveOpen);
            return reader.ReadToEnd();
        }

        /// <summary>
        /// Transform current <see cref="string" /> in underscore notation. e.g.:
        /// <c>"ActivityNameEr12"</c> is transformed to <c>activity_name_er12</c>.
        /// </summary>
        /// <param name="str">Input string to transform</param>
        /// <returns>An underscore notated string</returns>
        public static string ToUnderscoreNotation(this string str)
        {
            var sb = new StringBuilder();

            for (var i = 0; i < str.Length; i++)
            {
                var c = str[i];

                // Insert an underscore before every uppercase character except the first one.
                if (char.IsUpper(c) && i > 0)
                {
                    sb.Append('_');
                }

                // Always lowercase the character. "ActivityName" is transformed to "activity_name".
                sb.Append(char.ToLowerInvariant(c));
            }

            return sb.ToString();
        }
    }
}
