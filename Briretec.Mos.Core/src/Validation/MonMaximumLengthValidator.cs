/*
 * Rejects strings longer than MaximumLength (512 by default) and can shorten them to that length;
 * null passes validation.
 */
using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    public sealed class MonMaximumLengthValidator : MonPropertyValidator<object, string>
    {
        public const int DEFAULT_MAX_LENGTH = 512;

        private int _maximumLength = DEFAULT_MAX_LENGTH;
        public int MaximumLength
        {
            get { return _maximumLength; }
            set { _maximumLength = value; }
        }

        protected override void ValidateTypedValueCore(object owner, string newValue)
        {
            // A length exactly equal to MaximumLength passes.
            if (newValue != null && newValue.Length > MaximumLength)
            {
                // Throws FormatException, unlike the integer range validators, which throw
                // ArgumentException.
                throw new FormatException(string.Format(
                    Resources.Error_MonMaxLengthValidator_MustBeEqualOrLessThanCharacters,
                    FieldName, MaximumLength));
            }
        }


        protected override string CorrectValueCore(object owner, string newValue)
        {   
            // Keeps the first MaximumLength characters: with a limit of 5, "abcdefg" becomes
            // "abcde".
            return newValue.Substring(0, MaximumLength);
        }

        public override bool CanCorrect
        {
            get { return true; }
        }
    }
}
