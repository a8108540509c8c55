/*
 * Checks that a numeric value lies below Second, either strictly or inclusively, after converting
 * it to double. It mirrors the greater-than validator and refuses correction with
 * NotSupportedException.
 */
using System;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Validation
{
    public class MonDoubleLessThanValidator : MonPropertyValidatorBase
    {
        #region Окружение
        /***********************************************/

        protected override void ValidateValueCore(object owner, [Annotations.NotNull] object newValue)
        {
            if (newValue == null)
            {
                throw new ArgumentNullException(nameof(newValue));
            }

            // Non-numeric input is rejected before conversion; the exception message is just the
            // parameter name.
            if (!MonMosUtils.IsNumeric(newValue))
            {
                throw new ArgumentException(nameof(newValue));
            }

            // Converting to double lets integer, decimal and floating-point inputs share one
            // comparison; for example, an int 3 becomes 3.0.
            var value = Convert.ToDouble(newValue);

            if (Strict)
            {
                // The negated form makes NaN fail. With Second 10, the value 9.9 passes and 10
                // throws.
                if (!(value < Second))
                    throw new ArgumentException(string.Format(Resources.Error_MonIntLessThanValidator_MustBeLessThan,
                        FieldName,
                        Second));
            }
            else
            {
                // In the inclusive case, with Second 10, the value 10 passes and 10.1 throws. NaN
                // throws here as well.
                if (!(value <= Second))
                    throw new ArgumentException(string.Format(
                        Resources.Error_Common_MustBeLessThanOrEqualTo,
                        FieldName,
                        Second));
            }
        }

        protected override object CorrectValueCore(object owner, object newValue)
        {
            throw new NotSupportedException();
        }

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        public double Second { get; set; }

        public bool Strict { get; set; }

        /***********************************************/
        #endregion
    }
}
