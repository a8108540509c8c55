using System;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Stores.DataConnectors.Validation
{
    /// <summary>
    /// Validator that checks whether limitation clause is correct.
    /// </summary>
    public sealed class MonLimitClauseFormatValidator : MonPropertyValidator<IMonCommonOdbcChannel, string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonLimitClauseFormatValidator"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the validted field.</param> 
        public MonLimitClauseFormatValidator(string fieldName)
        {
            FieldName = fieldName;
        }

        /// <inheritdoc />
        protected override void ValidateTypedValueCore(IMonCommonOdbcChannel owner, string newValue)
        {
            // A blank format is always rejected, unlike the schema, which is optional for some
            // connectors.
            if(string.IsNullOrWhiteSpace(newValue))
            {
                throw new ArgumentException(FieldName + " can't be blank");
            }

            try
            {
                // Formats with a trial argument. "LIMIT {0}" gives "LIMIT 1234", while "{1}" or an
                // unbalanced brace throws FormatException.
                string.Format(newValue, 1234);
            }
            catch(FormatException)
            {
                throw new ArgumentException("The string format is not recognized");
            }
        }
    }

    /// <summary>
    /// Validates requester's LimitClauseFormat field.
    /// </summary>
    public sealed class MonLimitClauseFormatValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonLimitClauseFormatValidationAttribute"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the field to validate.</param>
        public MonLimitClauseFormatValidationAttribute(string fieldName) : base(typeof(MonLimitClauseFormatValidator))
        {
            FieldName = fieldName;
        }

        /// <inheritdoc />
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonLimitClauseFormatValidator(FieldName);
        }
    }
}
