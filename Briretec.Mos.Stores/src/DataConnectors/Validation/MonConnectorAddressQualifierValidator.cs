/*
 * Validates a qualifier value, which may combine several flags, against the qualifiers the owner's
 * connector allows. `Unspecified` is tested on its own. Each other enum member that is set in the
 * value must appear in the connector's allowed list, so the list names single flags, not
 * combinations. The attribute passes its field name to each validator it creates.
 */
using System;
using System.Linq;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using PostSharp.Aspects;
using PostSharp.Aspects.Dependencies;

namespace Briretec.Mos.Stores.DataConnectors.Validation
{
    /// <summary>
    /// ConnectorAddress Qualifier validator.
    /// </summary>
    public sealed class MonConnectorAddressQualifierValidator : MonPropertyValidator<IMonCommonSpecificConnectorAddress, MonConnectorAddressQualifier>
    {
        /// <inheritdoc />
        protected override void ValidateTypedValueCore(IMonCommonSpecificConnectorAddress owner, MonConnectorAddressQualifier newValue)
        {
            var connectorResources = MonConnectorCapabilities.Find(owner.ConnectorType);

            // `Unspecified` is left out of the flag loop below, so it is only rejected here, and
            // only when the value equals it exactly.
            if (newValue == MonConnectorAddressQualifier.Unspecified && !connectorResources.AllowedAddressQualifiers.Contains(MonConnectorAddressQualifier.Unspecified))
            {
                throw new ArgumentException("The specified qualifier is not supported");
            }

            foreach (MonConnectorAddressQualifier qualifier in Enum.GetValues(typeof(MonConnectorAddressQualifier)))
            {
                // For example, with A and B allowed but not C, the value A|C fails when the loop
                // reaches C, while A|B passes.
                if (qualifier != MonConnectorAddressQualifier.Unspecified && newValue.HasFlag(qualifier) && !connectorResources.AllowedAddressQualifiers.Contains(qualifier))
                {
                    throw new ArgumentException("The specified qualifier is not supported");
                }
            }
        }
    }

    /// <summary>
    /// ConnectorAddress Qualifier validator.
    /// </summary>
    public sealed class MonDataSetAddressQualifierValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonDataSetAddressQualifierValidationAttribute"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the validated field.</param>
        public MonDataSetAddressQualifierValidationAttribute(string fieldName)
            : base(typeof(MonConnectorAddressQualifierValidator))
        {
            // The field name stored here is copied into each validator by
            // `CreateValidatorInstance`.
            FieldName = fieldName;
        }

        /// <inheritdoc />
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonConnectorAddressQualifierValidator
            {
                FieldName = FieldName
            };
        }
    }
}
