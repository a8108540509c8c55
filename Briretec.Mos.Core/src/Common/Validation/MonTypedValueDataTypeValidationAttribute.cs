/*
 * Attribute that attaches MonTypedValueDataTypeValidator to a property and passes the field name
 * given in its constructor to each validator it creates.
 */
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Common.Validation
{
    public sealed class MonTypedValueDataTypeValidationAttribute : MonPropertyValidationAttribute
    {
        public MonTypedValueDataTypeValidationAttribute(string fieldName)
            :base(typeof(MonTypedValueDataTypeValidator))
        {
            FieldName = fieldName;
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonTypedValueDataTypeValidator(FieldName);
        }
    }
}
