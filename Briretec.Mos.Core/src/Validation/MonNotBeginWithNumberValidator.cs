/*
 * Rejects strings whose first character is a digit and corrects them by prefixing "n"; null and
 * empty strings pass.
 */
using Briretec.Mos.Core.Properties;
using System;

namespace Briretec.Mos.Core.Validation
{
    public sealed class MonNotBeginWithNumberValidator : MonPropertyValidator<object, string>
    {
        public const string PREFFIX = "n";

        protected override void ValidateTypedValueCore(object owner, string newValue)
        {
            if (!string.IsNullOrEmpty(newValue))
            {
                int first_int;
                // Only the first character is parsed, so "1abc" fails and "a1" passes; for a
                // single character Int32.TryParse accepts just the digits 0 to 9.
                if (Int32.TryParse(newValue[0].ToString(), out first_int))
                {
                    throw new ArgumentException(string.Format(
                        Resources.Error_NotBeginWithNumberValidator_NotBeginWithNumber,
                        FieldName));
                }
            }
        }

        /// <summary>
        /// Returns 'n' and then the unmodified value.
        /// </summary>
        protected override string CorrectValueCore(object owner, string newValue)
        {
            // Prepends without checking first: "1abc" becomes "n1abc".
            return newValue.Insert(0, PREFFIX);
        }

        public override bool CanCorrect
        {
            get { return true; }
        }
    }
}
