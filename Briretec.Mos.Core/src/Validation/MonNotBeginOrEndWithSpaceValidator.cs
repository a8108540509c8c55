/*
 * Rejects strings that start or end with a space at the end or ends chosen by Mode, and can trim
 * them. Validation and correction run the same three mode checks in the same order. Null and empty
 * strings pass validation but cannot be corrected.
 */
using System;
using System.Linq;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Validates that a value isn't beginning or ending with space.
    /// </summary>
    public sealed class MonNotBeginOrEndWithSpaceValidator : MonPropertyValidator<object, string>
    {
        /// <summary>
        /// The last three names share values with the first three, so BeginAndEnd and Strict behave
        /// exactly like BeginOrEnd, and EndsWithSpace like End.
        /// </summary>
        public enum ValidationMode
        {
            Begin,
            End,
            BeginOrEnd,

            // The names the store addresses use for the same modes.
            BeginAndEnd = BeginOrEnd,
            Strict = BeginOrEnd,
            EndsWithSpace = End
        }

        private ValidationMode _mode = DEFAULT_VALIDATION_MODE;
        public ValidationMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        internal const MonNotBeginOrEndWithSpaceValidator.ValidationMode DEFAULT_VALIDATION_MODE = MonNotBeginOrEndWithSpaceValidator.ValidationMode.BeginOrEnd;

        protected override void ValidateTypedValueCore(object owner, string newValue)
        {
            // Only the space character counts here; a leading tab or newline passes.
            if ((Mode == ValidationMode.Begin) && (!string.IsNullOrEmpty(newValue)))
            {
                if (newValue.First() == ' ')
                {
                    throw new FormatException(string.Format(Resources.Error_NotBeginOrEndWithSpaceValidator_NotBeginWithSpace, FieldName));
                }
            }

            if ((Mode == ValidationMode.End) && (!string.IsNullOrEmpty(newValue)))
            {
                if (newValue.Last() == ' ')
                {
                    throw new FormatException(string.Format(Resources.Error_NotBeginOrEndWithSpaceValidator_NotEndWithSpace, FieldName));
                }
            }

            if ((Mode == ValidationMode.BeginOrEnd) && (!string.IsNullOrEmpty(newValue)))
            {
                // One end is enough to fail: "ab " fails just as " ab" does.
                if ((newValue.First() == ' ') || (newValue.Last() == ' '))
                {
                    throw new FormatException(string.Format(Resources.Error_NotBeginOrEndWithSpaceValidator_NotBeginOrEndWithSpace, FieldName));
                }
            }
        }

        protected override string CorrectValueCore(object owner, string newValue)
        {
            if ((Mode == ValidationMode.Begin) && (!string.IsNullOrEmpty(newValue)))
            {
                if (newValue.First() == ' ')
                {
                    // TrimStart removes all leading white-space, so " \tab" becomes "ab" rather
                    // than "\tab".
                    return newValue.TrimStart();
                }
            }

            if ((Mode == ValidationMode.End) && (!string.IsNullOrEmpty(newValue)))
            {
                if (newValue.Last() == ' ')
                {
                    return newValue.TrimEnd();
                }
            }

            if ((Mode == ValidationMode.BeginOrEnd) && (!string.IsNullOrEmpty(newValue)))
            {
                if ((newValue.First() == ' ') || (newValue.Last() == ' '))
                {
                    // Both ends are trimmed even if only one had a space: " ab\t" becomes "ab".
                    return newValue.TrimStart().TrimEnd();
                }
            }

            // Reached for null or empty input, or for a value with no offending space in the
            // current mode; the caller gets an exception instead of the unchanged value.
            throw new ArgumentOutOfRangeException();
        }

        public override bool CanCorrect
        {
            get { return true; }
        }
    }
}
