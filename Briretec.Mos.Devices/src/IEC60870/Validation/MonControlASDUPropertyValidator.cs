/*
 * Rejects a control option that the address's ASDU type does not support. The attribute creates
 * this validator with its FieldName.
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
    /// Проверяет, что опция поддерживается типом ASDU адреса управления.
    /// </summary>
    public sealed class MonControlASDUPropertyValidator : MonPropertyValidator<IMonCommonControlDataAddress, MonControlASDUOption>
    {
        protected override void ValidateTypedValueCore(IMonCommonControlDataAddress owner, MonControlASDUOption newValue)
        {
            // The option is judged against the owner's current ASDU type, with no initialization
            // condition, so addresses that are not yet initialized are checked too.
            // MonIEC60870DataAddressUtils decides which pairs are allowed and what exception is
            // thrown.
            MonIEC60870DataAddressUtils.ThrowIfPropertyNotSupported(owner.ASDUType, newValue);
        }
    }

    /// <summary>
    /// Атрибут для проверки допустимости выбранного адреса устройства в виде <see cref="MonControlASDUPropertyValidator"/>.
    /// </summary>
    public sealed class MonControlASDUPropertyValidationAttribute : MonPropertyValidationAttribute
    {
        public MonControlASDUPropertyValidationAttribute()
            : base(typeof(MonControlASDUPropertyValidator))
        {
        }

        /// <summary>
        /// Each call returns a new validator that copies this attribute's FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonControlASDUPropertyValidator { FieldName = FieldName };
        }
    }
}
