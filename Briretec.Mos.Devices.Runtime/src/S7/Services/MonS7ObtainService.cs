/*
 * Creates the obtainer for each S7 address kind and supplies the S7 comparer used to order them.
 * CreateObtainer chooses by prototype class: data-block addresses get an obtainer tied to their
 * DbNumber, while input, merker and output addresses get obtainers bound only to the update rate.
 * Any other address class throws ArgumentOutOfRangeException, and each obtainer receives the owner
 * cast to IMonRuntimeBlockDevice.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.S7.Addresses;
using Briretec.Mos.Devices.Runtime.S7.Dispatchers;

namespace Briretec.Mos.Devices.Runtime.S7.Services {
	public class MonS7ObtainService :
		MonObtainService<MonS7EthernetDriverBundle, MonS7EthernetDevicePrototype, 
			MonS7Obtainer, MonS7DataAddressPrototype> {
		public MonS7ObtainService([NotNull] IMonRuntimeDevice<MonS7EthernetDevicePrototype> owner) :
				base(owner) {
		}

		protected override IMonBaseObtainer CreateObtainer(
				uint updateRate, MonS7DataAddressPrototype address,
				MonS7EthernetDevicePrototype prototype) {
			switch (address) {
				case MonS7DataBlockAddressPrototype addr:
					return new MonS7DataBlocksObtainer(updateRate, addr.DbNumber, (IMonRuntimeBlockDevice)Owner);
				case MonS7InputAddressPrototype _:
					return new MonS7InputsObtainer(updateRate, (IMonRuntimeBlockDevice)Owner);
				case MonS7MerkerAddressPrototype _:
					return new MonS7MerkerObtainer(updateRate, (IMonRuntimeBlockDevice)Owner);
				case MonS7OutputAddressPrototype _:
					return new MonS7OutputsObtainer(updateRate, (IMonRuntimeBlockDevice)Owner);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// This comparer also checks DbNumber, matching the data-block obtainers created above.
		/// </summary>
		protected override IComparer<IMonBaseObtainer> Comparer => MonS7AddressSpaceComparer.Instance;
	}
}
