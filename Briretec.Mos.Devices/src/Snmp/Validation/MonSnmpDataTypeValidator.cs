/*
 * Restricts SNMP address data types to non-array types. The attribute form creates a validator
 * that carries the attribute's FieldName.
 */
using Briretec.Mos.Devices.Snmp.Addresses;
using System;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.Snmp.Validation
{
    public class MonSnmpDataTypeValidator : MonPropertyValidator<IMonCommonSnmpDataAddress, MonDataType>
    {
               protected override void ValidateTypedValueCore(IMonCommonSnmpDataAddress owner, MonDataType newValue)
        {
            // Any data type with IsArray set is refused; only scalar types pass.
            if (newValue.IsArray)
                throw new ArgumentException(Briretec.Mos.Core.Properties.Resources.Error_MonTag_SpecifiedDataTypeIsNotSupported);
        }
    }

    public class MonSnmpDataTypeValidationAttribute : MonPropertyValidationAttribute
    {
        public MonSnmpDataTypeValidationAttribute() : base(typeof(MonSnmpDataTypeValidator))
        {
        }

        /// <summary>
        /// Each new validator gets the attribute's FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonSnmpDataTypeValidator()
            {
                FieldName = FieldName
            };
        }
    }
}
