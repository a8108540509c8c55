using System;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Stores.DataConnectors.Validation
{
    /// <summary>
    /// Requester schema validator.
    /// </summary>
    public sealed class MonSchemaValidator : MonPropertyValidator<IMonCommonSqlRequester, string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonSchemaValidator"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the validted field.</param> 
        public MonSchemaValidator(string fieldName)
        {
            FieldName = fieldName;
        }

        /// <inheritdoc />
        protected override void ValidateTypedValueCore(IMonCommonSqlRequester owner, string newValue)
        {
            var connectorResources = MonConnectorCapabilities.Find(owner.ConnectorType);

            // Blank means null, empty or whitespace; it is rejected only for connectors that have
            // a schema. Otherwise any value, including null, passes.
            if (connectorResources.HasSchema && string.IsNullOrWhiteSpace(newValue))
            {
                throw new ArgumentException(FieldName + " can't be blank");
            }
        }
    }

    /// <summary>
    /// Validates requester schema.
    /// </summary>
    public sealed class MonSchemaValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonSchemaValidationAttribute"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the field to validate.</param>
        public MonSchemaValidationAttribute(string fieldName) : base(typeof(MonSchemaValidator))
        {
            FieldName = fieldName;
        }

        /// <inheritdoc />
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonSchemaValidator(FieldName);
        }
    }
}
