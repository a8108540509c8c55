/*
 * Rejects a control sub-option that the address's ASDU type does not support. The attribute
 * creates this validator with its FieldName.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;
using Briretec.Mos.Devices.IEC60870.Validation.Attributes;
using Briretec.Mos.Devices.Properties;

namespace Briretec.Mos.Devices.IEC60870.Validation
{
    /// <summary>
    /// Проверяет, что дополнительная опция поддерживается типом ASDU адреса управления.
    /// </summary>
    public sealed class MonControlASDUSubPropertyValidator : MonPropertyValidator<IMonCommonControlDataAddress, MonControlASDUSubOption>
    {
        protected override void ValidateTypedValueCore(IMonCommonControlDataAddress owner, MonControlASDUSubOption newValue)
        {
            // The sub-option is judged against the owner's current ASDU type, with no
            // initialization condition. MonIEC60870DataAddressUtils.ThrowIfSubPropertyNotSupported
            // decides which pairs are allowed and what is thrown.
            MonIEC60870DataAddressUtils.ThrowIfSubPropertyNotSupported(owner.ASDUType, newValue);
        }
    }

    /// <summary>
    /// Атрибут для проверки допустимости выбранного адреса устройства в виде <see cref="MonControlASDUSubPropertyValidator"/>.
    /// </summary>
    public sealed class MonControlASDUSubPropertyValidationAttribute : MonPropertyValidationAttribute
    {
        public MonControlASDUSubPropertyValidationAttribute()
            : base(typeof(MonControlASDUSubPropertyValidator))
        {
        }

        /// <summary>
        /// Each call returns a new validator that copies this attribute's FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonControlASDUSubPropertyValidator { FieldName = FieldName };
        }
    }
}
