/*
 * Fails only on null, throwing ArgumentException rather than ArgumentNullException, with a message
 * that names the field.
 */
using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    public sealed class MonNotNullValidator : MonPropertyValidator<object, object>
    {
        protected override void ValidateTypedValueCore(object owner, object newValue)
        {
            if (newValue == null)
            {
                throw new System.ArgumentException(string.Format(Resources.Error_MonCantBeNullValidator_CantBeNull, FieldName));
            }
        }
    }
}
