using System;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Stores.DataConnectors.Validation
{
    /// <summary>
    /// Validator for name of the result field.
    /// </summary>
    public sealed class MonColumnarAddressFieldNameValidator : MonPropertyValidator<IMonCommonAbstractSetAddress, string>
    {
        /// <inheritdoc />
        protected override void ValidateTypedValueCore(IMonCommonAbstractSetAddress owner, string newValue)
        {
            // Only columnar addresses have columns; any other set address accepts any field name.
            var columnarAddress = owner as IMonCommonColumnarAddress;
            if (columnarAddress != null)
            {
                // Nothing to compare when the name or the column set is missing, so the value is
                // accepted.
                if (newValue == null || columnarAddress.ColumnSet == null)
                {
                    return;
                }

                foreach (var columnInfo in columnarAddress.ColumnSet.Columns)
                {
                    // This mirrors the column-set check, so the clash is caught whichever of the
                    // two properties changes.
                    if (string.Equals(columnInfo.Name, newValue, StringComparison.Ordinal))
                    {
                        throw new ArgumentException("The field name (" + newValue + ") should not match the column name");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Validates name of the result field.
    /// </summary>
    public class MonColumnarAddressFieldNameValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonColumnarAddressFieldNameValidationAttribute"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the field to validate.</param>
        public MonColumnarAddressFieldNameValidationAttribute(string fieldName) : base(typeof(MonColumnarAddressFieldNameValidator))
        {
            FieldName = fieldName;
        }

        /// <inheritdoc />
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonColumnarAddressFieldNameValidator
            {
                FieldName = FieldName
            };
        }
    }
}
