/*
 * Checks that a boxed integer is at or above Second, or strictly above it when Strict is set;
 * out-of-range values cannot be corrected.
 */
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Allows an integer newValue only if it is greater than (Strict) or equal to Second.
    /// </summary>
    public class MonIntGreaterThanValidator : MonPropertyValidatorBase
    {
        public System.Int64 Second { get; set; }
        public bool Strict { get; set; }
        protected override void ValidateValueCore(object owner,[NotNull] object newValue)
        {
            if (newValue == null)
            {
                throw new System.ArgumentNullException("newValue");
            }

            // Values that MonMosUtils.IsInteger rejects fail here, before any conversion is
            // attempted.
            if (!MonMosUtils.IsInteger(newValue))
            {
                throw new System.ArgumentException("newValue");
            }

            // Converted to long so it can be compared with Second.
            var first = System.Convert.ToInt64(newValue);
            // Example with Second = 5: strict rejects 5 and accepts 6; non-strict accepts 5 and
            // rejects 4.
            if (Strict)
            {
                if (first <= Second)
                {
                    throw new System.ArgumentException(string.Format(Resources.Error_MonIntegerGreaterThanOrEqualValidator_MustBeGreaterThan, FieldName, Second));
                }
            }
            else
            {
                if (first < Second)
                {
                    throw new System.ArgumentException(string.Format(Resources.Error_Common_MustBeGreaterThanOrEqualTo, FieldName, Second));
                }
            }
        }

        protected override object CorrectValueCore(object owner, object newValue)
        {
            // There is no correction for an out-of-range number, so calling CorrectValue ends in
            // NotSupportedException.
            throw new System.NotSupportedException();
        }
    }
}
