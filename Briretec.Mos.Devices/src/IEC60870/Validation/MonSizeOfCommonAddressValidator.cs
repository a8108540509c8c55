using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Validation.Attributes;
using Briretec.Mos.Devices.Properties;

namespace Briretec.Mos.Devices.IEC60870.Validation
{
    /// <summary>
    /// Устройства IEC 60870-5 с CA размером в 1 байт должны иметь только common address &lt;= <see cref="MonSizeOfCommonAddressValidator.MAX_ONE_BYTE_COMMON_ADDRESS_VALUE"/>
    /// </summary>
    public sealed class MonSizeOfCommonAddressValidator : MonPropertyValidator<IMonIEC60870PrimaryDevice, MonSizeOfCA>
    {
        public const int MIN_COMMON_ADDRESS_VALUE = 0;
        /// <summary>
        /// These bounds also drive MonCommonAddressValidator, so changing them moves the accepted
        /// common address range for every device.
        /// </summary>
        public const int MAX_ONE_BYTE_COMMON_ADDRESS_VALUE = 254;
        public const int MAX_TWO_BYTE_COMMON_ADDRESS_VALUE = 65534;

        /// <summary>
        /// Only a switch to OneOctet is checked. Moving to TwoOctets can only widen the range, so
        /// it always passes.
        /// </summary>
        protected override void ValidateTypedValueCore(IMonIEC60870PrimaryDevice owner, MonSizeOfCA newValue)
        {
            //передан One octet, смотрим настройки подуступройства и тегов
            if (newValue == MonSizeOfCA.OneOctet)
            {
                //чтобы не делать два раза проверки - если это создание нового родительского устройства
                //добавляем его в список проверяемых вместе с подустройствами
                var devices = new List<IMonIEC60870Device>
                {
                    owner
                };

                //Если первичное устройство уже есть, значит можно его куда-то вставить и начать
                //проверка дочерних устройства
                if (owner.MetaInfo.IsInitialized && owner.SubDevices != null)
                    devices.AddRange(owner.SubDevices.Cast<IMonIEC60870Device>());

                //если общий числовой адрес собщего устройства больше MAX_ONE_BYTE_COMMON_ADDRESS_VALUE
                //кидаем исключение
                if (devices.Any(x => x.CommonAddress > MAX_ONE_BYTE_COMMON_ADDRESS_VALUE))
                    throw new ArgumentException(Resources.Error_MonSizeOfCAValidator_ValidateTypedValueCore_Primary_device_or_child_device_has_a_CA_greater_than_1_octet);
            }
        }
    }

    /// <summary>
    /// Атрибут для проверки допустимости размера CA.
    /// </summary>
    public sealed class MonSizeOfCommonAddressValidationAttribute : MonPropertyValidationAttribute
    {
        public MonSizeOfCommonAddressValidationAttribute()
            : base(typeof(MonSizeOfCommonAddressValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            // FieldName is copied from the attribute.
            return new MonSizeOfCommonAddressValidator { FieldName = FieldName };
        }
    }
}
