/*
 * Splits a string into an ordered list of parts, alternating runs of text and decimal numbers, so
 * that strings such as "item9" and "item10" order by numeric value instead of character by
 * character. GenerateFromString cuts the text at each digit run and records leading zeros as a
 * minimum digit count, so the number prints back with its padding; GenerateAsText keeps the whole
 * string as one text part. Equality and hashing look only at the parts, never at the kept original
 * text. A trailing number part counts as the expression's index, which SpecifyIndex replaces or
 * appends and GetBasis strips. Every instance holds at least one part, which HasIndex relies on
 * when it calls Last().
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Briretec.Mos.Core.Properties;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.Utils
{
	public class MonAlphanumericExpression : IComparable, IComparable<MonAlphanumericExpression>, IEquatable<MonAlphanumericExpression>
	{
		/// <summary>
		/// Text that ToString and AsText return; parsed text parts are slices of this same memory.
		/// </summary>
		private readonly ReadOnlyMemory<char> _original;
		private readonly List<MonAlphanumericPart> _parts = new List<MonAlphanumericPart>();

		private MonAlphanumericExpression(ReadOnlyMemory<char> original)
		{
			_original = original;
		}

		public bool Equals(MonAlphanumericExpression other)
		{
			if (other == null)
			{
				return false;
			}
			
			// Parts are compared pairwise, text ordinally and case-sensitively, so "A1" and "a1"
			// are unequal, and "a01" (number 1, min digits 2) differs from "a1" (no min digits).
			return MonCollectionUtils.CollectionEquals(_parts, other._parts);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is MonAlphanumericExpression o))
			{
				return false;
			}

			return Equals(o);
		}

		public override int GetHashCode()
		{
			return BriretecUtils.GetCustomHashCode(_parts);
		}

		public static bool operator ==(MonAlphanumericExpression a, MonAlphanumericExpression b)
		{
			if (a is null || b is null)
			{
				return object.Equals(a, b);
			}
			return a.Equals(b);
		}
		public static bool operator !=(MonAlphanumericExpression a, MonAlphanumericExpression b)
		{
			if (a is null || b is null)
			{
				return !object.Equals(a, b);
			}
			return !(a.Equals(b));
		}

		/// <summary>
		/// Compares only the shared prefix of parts and returns 0 when one part list is a prefix of
		/// the other, leaving length to the caller.
		/// </summary>
		private int CompareForInternal(MonAlphanumericExpression other, bool careful)
		{
			var length = Math.Min(_parts.Count, other._parts.Count);

			for (var i = 0; i < length; i++)
			{
				var myPart = _parts[i];
				var otherPart = other._parts[i];

				int compareResult = myPart.CompareToEx(otherPart, careful);
								
				if (compareResult != 0)
				{
					return compareResult;
				}
			}

			return 0;
		}

		/// <summary>
		/// Three passes: a loose pass over the shared prefix, then part count, then a strict pass.
		/// For "a10" against "a9" the loose pass compares 10 with 9 and returns positive; "a1"
		/// against "a1b" ties loosely, then 2 parts against 3 gives negative.
		/// </summary>
		public int CompareTo(MonAlphanumericExpression other)
		{
			if (other == null)
			{
				return 1;
			}

			int compareResult = CompareForInternal(other, careful:false);

			if (compareResult != 0)
			{
				return compareResult;
			}

			// Part count is checked before the strict pass, so a shorter expression sorts first
			// even when it differs from the longer one only in letter case.
			compareResult = _parts.Count.CompareTo(other._parts.Count);

			if (compareResult != 0)
			{
				return compareResult;
			}

			// Reached only on a loose tie with equal counts; "A1" against "a1" then compares 'A'
			// with 'a' ordinally and returns negative.
			return CompareForInternal(other, careful:true);
		}

		public int CompareTo(object obj)
		{
			// An object that is not an expression becomes null here and so sorts before this one.
			return CompareTo(obj as MonAlphanumericExpression);
		}

		public static MonAlphanumericExpression GenerateFromString([NotNull] string expression)
		{
			if (expression == null)
			{
				throw new ArgumentNullException(nameof(expression));
			}

			// Whitespace-only input keeps none of its characters, so ToString returns an empty
			// string.
			if (string.IsNullOrWhiteSpace(expression))
			{
				return new MonAlphanumericExpression(ReadOnlyMemory<char>.Empty)
				{
					_parts =
					{
						new MonAlphanumericPart(ReadOnlyMemory<char>.Empty)
					}
				};
			}
			
			var originalMem = expression.AsMemory();
			var mosIndex = new MonAlphanumericExpression(originalMem);
			
			var matches = AlphanumericRegex.Matches(expression);

			// Input without digits becomes a single text part sharing the original memory.
			if (matches.Count == 0)
			{
				mosIndex._parts.Add(new MonAlphanumericPart(mosIndex._original));
				return mosIndex;
			}

			for (var i = 0; i < matches.Count; i++)
			{
				var m = matches[i];

				// Text between the end of the previous digit run (or the start) and this run
				// becomes its own text part.
				int fromIndex = 0;

				if (i > 0)
				{
					var prev = matches[i - 1];
					fromIndex = prev.Index + prev.Length;
				}

				int textLength = m.Index - fromIndex;

				if (textLength > 0)
				{
					var textMem = originalMem.Slice(fromIndex, textLength);
					mosIndex._parts.Add(new MonAlphanumericPart(textMem));
				}

				// A run of digits longer than int allows is kept as a text part.
				if (!int.TryParse(originalMem.Span.Slice(m.Index, m.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
				{
					mosIndex._parts.Add(new MonAlphanumericPart(originalMem.Slice(m.Index, m.Length)));
				}
				else
				{
					// Counts leading zeros but stops before the last digit, so at least one digit
					// stays in the number. For "007" this counts 2, the number is 7 with 1 digit,
					// and the min digit count becomes 3, which prints back as "007".
					int minDigitsCount = 0;
					for (var j = m.Index; j < m.Index + m.Length - 1; j++)
					{
						if (expression[j] != '0')
						{
							break;
						}
						minDigitsCount++;
					}
					var minDigitsCount2 = minDigitsCount > 0 ? minDigitsCount + MathUtils.GetNumberOfDigits(number) : MonAlphanumericPart.NO_MIN_DIGITS;
					mosIndex._parts.Add(new MonAlphanumericPart(number, minDigitsCount:minDigitsCount2));
				}

				// Text after the last digit run is appended once, on the final iteration.
				if (i == matches.Count - 1 && m.Index + m.Length < expression.Length)
				{
					int begin = m.Index + m.Length;
					int length = expression.Length - begin; 
					var textMem = originalMem.Slice(begin, length);
					mosIndex._parts.Add(new MonAlphanumericPart(textMem));
				}
				
			}

			return mosIndex;
		}

		public override string ToString()
		{
			return _original.ToString();
		}

		/// <summary>
		/// Replaces the trailing number, keeping its padding, or appends the number when the
		/// expression ends in text. The original text is rebuilt from the parts, so "file007" with
		/// 12 becomes "file012" and "doc" with 5 becomes "doc5".
		/// </summary>
		public MonAlphanumericExpression SpecifyIndex(int index)
		{
			MonAlphanumericPart[] allParts; 
			
			if (HasIndex)
			{
				allParts = new MonAlphanumericPart[_parts.Count];
				_parts.CopyTo(allParts);

				// FromThis keeps the min digit count, but the part constructor drops it when the
				// new number is at least that wide, so "a07" with 123 gives "a123".
				allParts[allParts.Length - 1] = allParts.Last().FromThis(index);
			}
			else
			{
				allParts = new MonAlphanumericPart[_parts.Count + 1];
				_parts.CopyTo(allParts);

				allParts[allParts.Length - 1] = new MonAlphanumericPart(index, minDigitsCount: -1);
			}

			var newExpr = new MonAlphanumericExpression(string.Concat(allParts.Select(x => x.ToString())).AsMemory());
			newExpr._parts.AddRange(allParts);

			return newExpr;
		}

		/// <summary>
		/// Drops a trailing number part and slices the original text to the width of the remaining
		/// parts, taking number widths from their min digit count or digit count. For "v2.010" the
		/// widths are 1 for "v", 1 for 2 and 1 for "." which gives "v2.".
		/// </summary>
		public MonAlphanumericExpression GetBasis()
		{
			int takeParts;
			ReadOnlyMemory<char> takenChars;
			if (HasIndex)
			{
				takeParts = _parts.Count - 1;

				int currentParamsTextLength = 0;
				for (int i = 0; i < takeParts; i++)
				{
					var part = _parts[i];

					int additionalTextLength;
					switch (part.Kind)
					{
					case MonAlphanumericPartKind.String:
						additionalTextLength = _parts[i].Text.Length;
						break;
					case MonAlphanumericPartKind.Number:
						additionalTextLength = part.HasMinDigitsCount 
							? part.MinDigitsCount 
							: MathUtils.GetNumberOfDigits(part.Number);
						break;
					default:
						throw new ArgumentOutOfRangeException();
					}

					currentParamsTextLength += additionalTextLength;
				}

				takenChars = _original.Slice(0, currentParamsTextLength);
			}
			else
			{
				takeParts = _parts.Count;
				takenChars = _original;
			}

			var takenPartsArray = new MonAlphanumericPart[takeParts];
			_parts.CopyTo(0, takenPartsArray, 0, takeParts);

			var newExpr = new MonAlphanumericExpression(takenChars);
			newExpr._parts.AddRange(takenPartsArray);

			// For input made only of digits, such as "42", no parts remain, so an empty text part
			// keeps the at-least-one-part invariant.
			if (newExpr._parts.Count == 0)
			{
				newExpr._parts.Add(new MonAlphanumericPart(ReadOnlyMemory<char>.Empty));
			}

			return newExpr;
		}

		/// <summary>
		/// Digits stay text here, so they compare as characters and HasIndex is false.
		/// </summary>
		public static MonAlphanumericExpression GenerateAsText(string expression)
		{
			if (expression == null)
			{
				throw new ArgumentNullException(nameof(expression));
			}

			if (string.IsNullOrWhiteSpace(expression))
			{
				return new MonAlphanumericExpression(ReadOnlyMemory<char>.Empty)
				{
					_parts =
					{
						new MonAlphanumericPart(ReadOnlyMemory<char>.Empty)
					}
				};
			}

			var originalMem = expression.AsMemory();
			var mosIndex = new MonAlphanumericExpression(originalMem);
			
			mosIndex._parts.Add(new MonAlphanumericPart(mosIndex._original));
			return mosIndex;
		}

		public string AsText
		{
			get { return _original.ToString(); }
		}

		public MonAlphanumericPart[] Parts
		{
			// Returns a fresh array, so callers cannot change this expression's part list.
			get { return _parts.ToArray(); }
		}

		public bool HasIndex
		{
			get { return _parts.Last().Kind == MonAlphanumericPartKind.Number; }
		}

		public int Index
		{
			get
			{
				if (HasIndex)
				{
					return _parts.Last().Number;
				}

				throw new InvalidOperationException("The expression has no index");
			}
		}

		/// <summary>
		/// Matches ASCII digits only; other Unicode digits stay in the text parts.
		/// </summary>
		private static readonly Regex AlphanumericRegex = new Regex("[0-9]+");
	}

	/// <summary>
	/// One immutable segment, holding either text or a number with an optional zero-padded width;
	/// Kind decides which fields hold meaning.
	/// </summary>
	public class MonAlphanumericPart
	{
		/// <summary>
		/// Marks a number that prints without zero padding.
		/// </summary>
		public const int NO_MIN_DIGITS = -1;

		public MonAlphanumericPart([NotNull] ReadOnlyMemory<char> text)
		{
			_text = text;
			_kind = MonAlphanumericPartKind.String;
		}

		/// <summary>
		/// A min digit count must be NO_MIN_DIGITS or at least 2. When the number already has that
		/// many digits it is stored as none: (7, 3) keeps 3, while (123, 3) stores NO_MIN_DIGITS.
		/// </summary>
		public MonAlphanumericPart(int number, int minDigitsCount)
		{
			if (minDigitsCount <= 1 && minDigitsCount != NO_MIN_DIGITS)
			{
				throw new ArgumentOutOfRangeException(nameof(minDigitsCount), "Bad value");
			}

			if (minDigitsCount <= MathUtils.GetNumberOfDigits(number))
			{
				_minDigitsCount = NO_MIN_DIGITS;
			}
			else
			{
				_minDigitsCount = minDigitsCount;
			}

			_number = number;
			_kind = MonAlphanumericPartKind.Number;
		}

		public bool Equals(MonAlphanumericPart other)
		{
			if (other == null)
			{
				return false;
			}
			if (_kind != other._kind)
			{
				return false;
			}
			switch (_kind)
			{
			case MonAlphanumericPartKind.String:
				return (_text.Span.Equals(other._text.Span, StringComparison.Ordinal));
			case MonAlphanumericPartKind.Number:
				// Numbers match only when both value and padding match.
				return _number.Equals(other._number) && _minDigitsCount.Equals(other._minDigitsCount);
			default:
				throw new ArgumentOutOfRangeException();
			}
		}
		public override bool Equals(object obj)
		{
			if (!(obj is MonAlphanumericPart o))
			{
				return false;
			}
			return Equals(o);
		}
		public override int GetHashCode()
		{
			switch (_kind)
			{
			case MonAlphanumericPartKind.String:
				// Hashes the characters with the same ordinal rule that Equals uses for text.
				return string.GetHashCode(_text.Span);
			case MonAlphanumericPartKind.Number:
				return BriretecUtils.GetCustomHashCode(new object[]{_number, _minDigitsCount});
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		public static bool operator ==(MonAlphanumericPart a, MonAlphanumericPart b)
		{
			if (a is null || b is null)
			{
				return object.Equals(a, b);
			}
			return a.Equals(b);
		}
		
		public static bool operator !=(MonAlphanumericPart a, MonAlphanumericPart b)
		{
			if (a is null || b is null)
			{
				return !object.Equals(a, b);
			}
			return !(a.Equals(b));
		}

		private string ConvertNumberToText()
		{
			if (_kind != MonAlphanumericPartKind.Number)
			{
				throw new InvalidOperationException("Unsupported kind of part");
			}

			if (HasMinDigitsCount)
			{
				// Builds a format such as "{0:000}" for a min digit count of 3, so 7 prints as
				// "007".
				var formatStr = string.Format("{{0:{0}}}", new string('0',_minDigitsCount));
				return string.Format(CultureInfo.InvariantCulture, formatStr, _number);
			}
			else
			{
				return _number.ToString(CultureInfo.InvariantCulture);
			}
		}
		
		public override string ToString()
		{
			switch (_kind)
			{
			case MonAlphanumericPartKind.String:
				return _text.ToString();
			case MonAlphanumericPartKind.Number:
				return ConvertNumberToText();
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Numbers sort before text whatever their content. The strict mode compares text
		/// case-sensitively and breaks ties between equal numbers by min digit count, where
		/// NO_MIN_DIGITS (-1) sorts first, so "1" comes before "01".
		/// </summary>
		public int CompareToEx(MonAlphanumericPart other, bool careful)
		{
			if (other == null)
			{
				return 1;
			}

			switch (_kind)
			{
			case MonAlphanumericPartKind.String:
				switch (other._kind)
				{
				case MonAlphanumericPartKind.String:
					var comparisonRule = (careful)
						? StringComparison.Ordinal
						: StringComparison.OrdinalIgnoreCase;
					return _text.Span.CompareTo(other._text.Span, comparisonRule);
				case MonAlphanumericPartKind.Number:
					return 1;
				default:
					throw new ArgumentOutOfRangeException();
				}
			case MonAlphanumericPartKind.Number:
				switch (other._kind)
				{
				case MonAlphanumericPartKind.String:
					return -1;
				case MonAlphanumericPartKind.Number:
					if (careful)
					{
						var result = _number.CompareTo(other._number);
						if (result != 0)
						{
							return result;
						}
						return _minDigitsCount.CompareTo(other._minDigitsCount); 
					}
					return _number.CompareTo(other._number);
				default:
					throw new ArgumentOutOfRangeException();
				}
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Makes a number part with the new value and this part's padding; only number parts and
		/// non-negative values are accepted.
		/// </summary>
		public MonAlphanumericPart FromThis(int newNumber)
		{
			if (this.Kind != MonAlphanumericPartKind.Number)
			{
				throw new InvalidOperationException("Unsupported kind of part (" + Kind + ")");
			}

			if (newNumber < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(newNumber), "The number must be greater than or equal to zero");
			}

			return new MonAlphanumericPart(newNumber, this._minDigitsCount);
		}

		public MonAlphanumericPartKind Kind
		{
			get { return _kind; }
		}

		/// <summary>
		/// Text, Number and MinDigitsCount throw when read on a part of the other kind.
		/// </summary>
		public ReadOnlyMemory<char> Text
		{
			get
			{
				if (_kind != MonAlphanumericPartKind.String)
				{
					throw new InvalidOperationException("Unsupported kind of part");
				}
				return _text;
			}
		}

		public int Number
		{
			get
			{
				if (_kind != MonAlphanumericPartKind.Number)
				{
					throw new InvalidOperationException("Unsupported kind of part");
				}
				return _number;
			}
		}

		public int MinDigitsCount
		{
			get
			{
				if (_kind != MonAlphanumericPartKind.Number)
				{
					throw new InvalidOperationException("Unsupported kind of part");
				}
				return _minDigitsCount;
			}
		}

		/// <summary>
		/// Goes through MinDigitsCount, so it throws on text parts; GetBasis reads it only after
		/// checking that the part is a number.
		/// </summary>
		public bool HasMinDigitsCount => MinDigitsCount != NO_MIN_DIGITS;

		private readonly ReadOnlyMemory<char> _text;
		private readonly int _minDigitsCount;
		private readonly int _number;
		private readonly MonAlphanumericPartKind _kind;
	}
}
