/*
 * Checks the data type set on a connector address. A null type is always rejected. Variable
 * addresses accept any other type, including arrays. For all other addresses, an array type needs
 * a connector that allows arrays, and a REST connector also needs a path address using JPath.
 */
using System;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using PostSharp.Aspects;
using PostSharp.Aspects.Dependencies;

namespace Briretec.Mos.Stores.DataConnectors.Validation
{
    /// <summary>
    /// ConnectorAddress DataType validator.
    /// </summary>
    public sealed class MonConnectorAddressDataTypeValidator : MonPropertyValidator<IMonCommonSpecificConnectorAddress, MonDataType>
    {
        /// <inheritdoc />
        protected override void ValidateTypedValueCore(IMonCommonSpecificConnectorAddress owner, MonDataType newValue)
        {
            if (newValue == null)
            {
                throw new ArgumentException("Data type can't be null");
            }

            // Variable addresses skip the connector checks, so they may hold arrays even when the
            // connector has no array support.
            if (owner is IMonCommonVariableAddress)
            {
                return;
            }

            var connectorCapabilities = MonConnectorCapabilities.Find(owner.ConnectorType);

            // The connector-wide array capability is checked before the REST rule, so a REST
            // connector without array support fails with the more general message.
            if (newValue.IsArray && !connectorCapabilities.IsArraySupported)
            {
                throw new ArgumentException("The array is not supported");
            }

            if (owner.ConnectorType == MonConnectorType.Rest && newValue.IsArray)
            {
                // If the owner is not a path address, the cast yields null. `?.` then gives a null
                // `PathType`, which is not JPath, so the array is rejected. XPath addresses are
                // rejected the same way.
                var pathDataRawAddress = owner as IMonCommonPathDataAddress;
                if (pathDataRawAddress?.PathType != MonPathAddressType.JPath)
                {
                    throw new ArgumentException("The array is not supported for specified address");
                }
            }
        }
    }

    /// <summary>
    /// ConnectorAddress DataType validator.
    /// </summary>
    public sealed class MonConnectorAddressDataTypeValidationAttribute : MonPropertyValidationAttribute
    {
        /// <inheritdoc />
        public MonConnectorAddressDataTypeValidationAttribute()
            : base(typeof(MonConnectorAddressDataTypeValidator))
        {
        }

        /// <inheritdoc />
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            // This attribute has no field-name constructor argument, so the validator receives
            // whatever `FieldName` the attribute holds.
            return new MonConnectorAddressDataTypeValidator
            {
                FieldName = FieldName
            };
        }
    }
}
