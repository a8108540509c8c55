/*
 * Checks a new ASDU type of a monitor address against that address, but only once the address is
 * initialized. The attribute creates the validator with its FieldName.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Devices.IEC60870.Validation.Attributes;
using Briretec.Mos.Devices.Properties;

namespace Briretec.Mos.Devices.IEC60870.Validation
{
    /// <summary>
    /// Проверяет, что тип ASDU поддерживается инициализированным адресом мониторинга.
    /// </summary>
    public sealed class MonASDUTypeIdValidator : MonPropertyValidator<IMonCommonMonitorDataAddress, MonMonitorASDUType>
    {
        protected override void ValidateTypedValueCore(IMonCommonMonitorDataAddress owner, MonMonitorASDUType newValue)
        {
            // Owners without meta info, or not yet initialized, accept any ASDU type. Otherwise
            // MonIEC60870DataAddressUtils.ThrowIfPropertyNotSupported decides whether the pair is
            // allowed and what is thrown. It receives the whole address, not just its type.
            if (owner is IMonProvideObjectMetaInfo metaInfoOwner && metaInfoOwner.MetaInfo.IsInitialized)
                MonIEC60870DataAddressUtils.ThrowIfPropertyNotSupported(owner, newValue);
        }
    }

    /// <summary>
    /// Атрибут для проверки допустимости выбранного адреса устройства в виде <see cref="MonMonitorASDUType"/>.
    /// </summary>
    public sealed class MonASDUTypeIdValidationAttribute : MonPropertyValidationAttribute
    {
        public MonASDUTypeIdValidationAttribute()
            : base(typeof(MonASDUTypeIdValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonASDUTypeIdValidator { FieldName = FieldName };
        }
    }
}
