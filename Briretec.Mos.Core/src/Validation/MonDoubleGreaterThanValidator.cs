/*
 * Checks that a numeric value is above Second, either strictly or inclusively, after converting
 * the value to double. Correction is not supported and throws NotSupportedException.
 */
using System;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Validation
{
    public class MonDoubleGreaterThanValidator : MonPropertyValidatorBase
    {
        protected override void ValidateValueCore(object owner, [Annotations.NotNull] object newValue)
        {
            if (newValue == null) throw new ArgumentNullException(nameof(newValue));

            // Values that MonMosUtils.IsNumeric rejects throw ArgumentException, with the
            // parameter name as the only message.
            if(!MonMosUtils.IsNumeric(newValue))
                throw new ArgumentException(nameof(newValue));

            var value = Convert.ToDouble(newValue);

            if (Strict)
            {
                // The negated form also makes NaN fail. With Second 5, the value 5.0 throws and
                // 5.1 passes.
                if (!(value > Second))
                    throw new ArgumentException(string.Format(
                                                    Resources
                                                        .Error_MonIntegerGreaterThanOrEqualValidator_MustBeGreaterThan,
                                                    FieldName,
                                                    Second));
            }
            else
            {
                // In the inclusive case, with Second 5, the value 5.0 passes and 4.9 throws. NaN
                // throws here too.
                if (!(value >= Second))
                    throw new ArgumentException(string.Format(Resources.Error_Common_MustBeGreaterThanOrEqualTo,
                        FieldName,
                        Second));
            }
        }

        protected override object CorrectValueCore(object owner, object newValue)
        {
            throw new NotSupportedException();
        }

        public double Second { get; set; }

        public bool Strict { get; set; }
    }
}
