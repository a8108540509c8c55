/*
 * Bounds the common address of an IEC 60870 device by the CA size of its primary device. Negative
 * values are rejected first. The validator then takes the primary device, either the owner itself
 * or its nearest ancestor of that type, and compares the value with the limit its SizeOfCA allows.
 * The attribute creates the validator with its FieldName.
 */
using System;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Validation.Attributes;
using Briretec.Mos.Devices.Properties;

namespace Briretec.Mos.Devices.IEC60870.Validation
{
    /// <summary>
    /// Проверяет допустимость общего адреса устройства IEC 60870-5 в зависимости от размера CA первичного устройства.
    /// </summary>
    public sealed class MonCommonAddressValidator : MonPropertyValidator<IMonIEC60870Device, int>
    {
        protected override void ValidateTypedValueCore(IMonIEC60870Device owner, int newValue)
        {
            // This runs before the tree lookup, so a negative value is rejected even for a device
            // that has no primary device yet.
            if (newValue < 0)
                throw new ArgumentException(string.Format(
                    Resources.Error_MonCommonAddressValidator_ValidateTypedValueCore_Common_address_must_be_greater_than_or_equal_to__0_,
                    MonSizeOfCommonAddressValidator.MIN_COMMON_ADDRESS_VALUE));

            // The lookup walks up through GetParent until it finds an IMonIEC60870PrimaryDevice. A
            // primary device as owner is checked against its own SizeOfCA.
            var primaryDevice = owner as IMonIEC60870PrimaryDevice ??
                (IMonIEC60870PrimaryDevice)MonTreeUtils.FindParent<IMonTrackingObject>(
                    owner,
                    x => x.GetParent(),
                    x => x is IMonIEC60870PrimaryDevice);
            // Without a primary device the limit is unknown, so a device that is not yet
            // initialized is accepted. An initialized device with no primary device throws
            // SomethingWentWrongException below.
            if (primaryDevice == null && !owner.MetaInfo.IsInitialized)
                return;

            if (primaryDevice == null)
                throw new SomethingWentWrongException("Unable to find primary device");

            // проверка страктуры IEC60870 
            // не допускается указание common address большей чем позволяет текущая структура

            var maxCommonAddress =
                primaryDevice.SizeOfCA == MonSizeOfCA.OneOctet ?
                MonSizeOfCommonAddressValidator.MAX_ONE_BYTE_COMMON_ADDRESS_VALUE :
                primaryDevice.SizeOfCA == MonSizeOfCA.TwoOctets ?
                    MonSizeOfCommonAddressValidator.MAX_TWO_BYTE_COMMON_ADDRESS_VALUE
                        : throw new ArgumentOutOfRangeException();

            //допустимый диапазон
            if (newValue > maxCommonAddress)
                throw new ArgumentException(string.Format(
                    Resources
                        .Error_MonCommonAddressValidator_ValidateTypedValueCore_The_valid_range_is_0_to__0___one_octet_CA__or_0_to__1___two_octets_CA_,
                    MonSizeOfCommonAddressValidator.MAX_ONE_BYTE_COMMON_ADDRESS_VALUE,
                    MonSizeOfCommonAddressValidator.MAX_TWO_BYTE_COMMON_ADDRESS_VALUE));
        }
    }

    /// <summary>
    /// Атрибут для проверки допустимости диапазана размера CA.
    /// </summary>
    public sealed class MonCommonAddressValidationAttribute : MonPropertyValidationAttribute
    {
        public MonCommonAddressValidationAttribute()
            : base(typeof(MonCommonAddressValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonCommonAddressValidator { FieldName = FieldName };
        }
    }
}
