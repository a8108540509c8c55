/*
 * Checks a typed value's data type by rejecting null only when the owner is marked required, while
 * any non-null data type is accepted.
 */
using System;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Common.Validation
{
    public sealed class MonTypedValueDataTypeValidator : MonPropertyValidator<IMonCommonTypedValueObject, MonDataType>
    {
        public MonTypedValueDataTypeValidator(string fieldName)
        {
            FieldName = fieldName;
        }

        protected override void ValidateTypedValueCore(IMonCommonTypedValueObject owner, MonDataType newValue)
        {
            if (owner.IsRequired)
            {
                // FieldName names the property in the message, so a FieldName of X gives "X can't
                // be null".
                if (newValue == null) throw new ArgumentException(string.Format("{0} can't be null", FieldName));
            }
        }
    }
}
