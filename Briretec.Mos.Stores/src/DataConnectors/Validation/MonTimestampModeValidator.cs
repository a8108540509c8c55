using System;
using System.Linq;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Stores.DataConnectors.Validation
{
    /// <summary>
    /// Validator for format of timestamp.
    /// </summary>
    public sealed class MonTimestampModeValidator : MonPropertyValidator<IMonCommonAbstractRequester, MonTimestampOptions>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonTimestampModeValidator"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the validted field.</param> 
        public MonTimestampModeValidator(string fieldName)
        {
            FieldName = fieldName;
        }

        /// <inheritdoc />
        protected override void ValidateTypedValueCore(IMonCommonAbstractRequester owner, MonTimestampOptions newValue)
        {
            var connectorResources = MonConnectorCapabilities.Find(owner.ConnectorType);

            // None is zero and cannot be tested with HasFlag, so it is checked separately against
            // the allowed options.
            if (newValue == MonTimestampOptions.None && !connectorResources.AllowedTimestampOptions.Contains(MonTimestampOptions.None))
            {
                throw new ArgumentException("The specified option is not supported");
            }

            // Each flag in the value must appear in the allowed list. A combination is rejected if
            // any one of its flags is not supported by the connector.
            foreach (MonTimestampOptions option in Enum.GetValues(typeof(MonTimestampOptions)))
            {
                // Skipping None avoids a false match, since every value "has" the zero flag.
                if (option != MonTimestampOptions.None && newValue.HasFlag(option) && !connectorResources.AllowedTimestampOptions.Contains(option))
                {
                    throw new ArgumentException("The specified option is not supported");
                }
            }
        }
    }

    /// <summary>
    /// Validates source timestamp format.
    /// </summary>
    public sealed class MonTimestampModeValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonTimestampModeValidationAttribute"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the field to validate.</param>
        public MonTimestampModeValidationAttribute(string fieldName) : base(typeof(MonTimestampModeValidator))
        {
            FieldName = fieldName;
        }

        /// <inheritdoc />
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonTimestampModeValidator(FieldName);
        }
    }
}
