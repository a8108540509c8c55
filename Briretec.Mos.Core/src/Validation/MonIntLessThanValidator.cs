/*
 * Checks that a boxed integer is at or below Second, or strictly below it when Strict is set; it
 * offers no correction.
 */
using System;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Allows an integer newValue only if it is less than (Strict) or equal to Second.
    /// </summary>
    public class MonIntLessThanValidator : MonPropertyValidatorBase
    {
        public long Second { get; set; }
        public bool Strict { get; set; }
        protected override void ValidateValueCore(object owner, [NotNull] object newValue)
        {
            if (newValue == null)
            {
                throw new ArgumentNullException("newValue");
            }

            if (!MonMosUtils.IsInteger(newValue))
            {
                throw new ArgumentException("newValue");
            }

            // The value is parsed back from its text; if that text doesn't fit a long, long.Parse
            // throws instead of the range message.
            var first = long.Parse(newValue.ToString());

            // Example with Second = 10: strict rejects 10 and accepts 9; non-strict accepts 10 and
            // rejects 11.
            if (Strict)
            {
                if (first >= Second)
                {
                    throw new ArgumentException(string.Format(Resources.Error_MonIntLessThanValidator_MustBeLessThan, FieldName, Second));
                }
            }
            else
            {
                if (first > Second)
                {
                    throw new ArgumentException(string.Format(Resources.Error_Common_MustBeLessThanOrEqualTo, FieldName, Second));
                }
            }
        }

        protected override object CorrectValueCore(object owner, object newValue)
        {
            // No correction exists, so calling CorrectValue ends in NotSupportedException.
            throw new System.NotSupportedException();
        }
    }
}
