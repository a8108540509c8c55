/*
 * Checks whether an address's IOA fits the IOA size set on the device's channel prototype. The
 * range test for one, two or three octets is handed to MonIEC60870DataAddressUtils.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.Runtime.Properties;
using System;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Services
{
    /// <summary>
    /// A CS101 and CS104 address validation service.
    /// </summary>
    /// <seealso cref="Briretec.Mos.Core.Devices.Runtime.Services.MonAddressValidationService{TDriverPrototype, TDataAddressPrototype}" />
    public class MonIec60870AddressValidationService : MonAddressValidationService<IMonIEC60870DevicePrototype, IMonIOADataAddressPrototype>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonIec60870AddressValidationService"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public MonIec60870AddressValidationService([NotNull] IMonRuntimeDevice<IMonIEC60870DevicePrototype> owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Validation method.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="error">The error.</param>
        /// <returns></returns>
        public override bool IsValid(IMonIOADataAddressPrototype address, out Exception error)
        {
            // The size is read from the channel prototype on each call, so a changed channel
            // setting applies to the next validation.
            MonSizeOfIOA sizeOfIoa = Owner.Gcs.ChannelPrototype<IMonIEC60870PrimaryDevicePrototype>().SizeOfIOA;
            switch (sizeOfIoa)
            {
                case MonSizeOfIOA.OneOctet:
                    // Every case sets the same unsupported-IOA ArgumentException, even when the
                    // address turns out valid. The error means something only when the method
                    // returns false.
                    error = new ArgumentException(Resources.Error_MonIEC60870RuntimeDevice_IsValidWriteArgs_IOA_is_not_supported_by_the_device_size_of_IOA);
                    return MonIEC60870DataAddressUtils.IsValidOneOctetAddress(address);
                    
                case MonSizeOfIOA.TwoOctets:
                    error = new ArgumentException(Resources.Error_MonIEC60870RuntimeDevice_IsValidWriteArgs_IOA_is_not_supported_by_the_device_size_of_IOA);
                    return MonIEC60870DataAddressUtils.IsValidTwoOctetAddress(address);
                case MonSizeOfIOA.ThreeOctets:
                    error = new ArgumentException(Resources.Error_MonIEC60870RuntimeDevice_IsValidWriteArgs_IOA_is_not_supported_by_the_device_size_of_IOA);
                    return MonIEC60870DataAddressUtils.IsValidThreeOctetAddress(address);
                default:
                    // A size outside the three known values throws instead of returning false, so
                    // an unknown configuration fails at once rather than quietly rejecting the
                    // address.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
