using System;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Tags.Validation
{
    public class MonMinUpdateRateValidator : MonPropertyValidator<object, uint>
    {
        /// <summary>
        /// The shortest update rate in milliseconds; 0 stays allowed and turns polling off.
        /// </summary>
        public const uint MIN_UPDATE_RATE = 10;

        protected override void ValidateTypedValueCore(object owner, uint newValue)
        {
            if (newValue != 0 && newValue < MIN_UPDATE_RATE)
            {
                throw new ArgumentOutOfRangeException(FieldName, newValue,
                    string.Format(Resources.Error_MonMinUpdateRateValidator_The_value_must_be_greater_than_or_equal_to__0__or_equal_to_0, MIN_UPDATE_RATE));
            }
        }
    }
}
