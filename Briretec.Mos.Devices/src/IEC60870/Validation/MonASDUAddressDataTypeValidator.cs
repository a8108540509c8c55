/*
 * Keeps the data type of an address fixed once the address is initialized. The validator rejects a
 * new type that differs from the current one, and the attribute creates that validator with its
 * own FieldName.
 */
using System;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Devices.IEC60870.Validation.Attributes;
using Briretec.Mos.Devices.Properties;
using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Devices.IEC60870.Validation
{
    /// <summary>
    /// Запрещает изменение типа данных у инициализированного адреса.
    /// </summary>
    public sealed class MonASDUAddressDataTypeValidator : MonPropertyValidator<IMonCommonIOADataAddress, MonDataType>
    {
        protected override void ValidateTypedValueCore(IMonCommonIOADataAddress owner, MonDataType newValue)
        {
            // The check passes when the owner has no meta info, is not yet initialized, or
            // receives the type it already has. For example, an initialized address set again to
            // its current type is accepted, while any other type raises InvalidOperationException.
            if (owner is IMonProvideObjectMetaInfo metaInfoOwner && metaInfoOwner.MetaInfo.IsInitialized && newValue != owner.DataType)
                throw new InvalidOperationException(Resources.MonASDUDataTypeValidator_ChanginAaddressDataTypeIsNotAllowed);
        }
    }

    /// <summary>
    /// Атрибут для проверки допустимости изменения типа данных адреса в виде <see cref="MonDataType"/>.
    /// </summary>
    public sealed class MonASDUDataTypeValidationAttribute : MonPropertyValidationAttribute
    {
        public MonASDUDataTypeValidationAttribute()
            : base(typeof(MonASDUAddressDataTypeValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonASDUAddressDataTypeValidator { FieldName = FieldName };
        }
    }
}
