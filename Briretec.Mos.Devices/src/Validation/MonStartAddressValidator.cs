/*
 * Checks a proposed start address by computing the end address it would produce with the owner's
 * current data type and element count, and throws ArgumentException when that exceeds the
 * subclass's maximum end address.
 */
using System;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.Validation {
	public abstract class MonStartAddressValidator : MonPropertyValidator<IMonCommonByteBlockDataAddress, uint> {
		protected override void ValidateTypedValueCore(IMonCommonByteBlockDataAddress owner, uint newValue) {
			// Both the unit size and the limit are taken from the owner, so they can differ from
			// one address to another.
			if (MonEncodingUtils.CalculateEndAddress(newValue, owner.DataType, owner.NumberOfElements,
				    GetBytesPerUnit(owner)) > GetMaxEndAddress(owner)) {
				throw new ArgumentException(Resources.MonModbusDataAddress_IncorrectAreaSize);
			}
		}

		protected abstract uint GetBytesPerUnit(IMonCommonByteBlockDataAddress owner);
		protected abstract uint GetMaxEndAddress(IMonCommonByteBlockDataAddress owner);
		protected abstract uint GetMaxAreaSize(IMonCommonByteBlockDataAddress owner);
	}
}
