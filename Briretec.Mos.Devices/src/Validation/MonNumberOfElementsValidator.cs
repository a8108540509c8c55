/*
 * Checks a proposed element count against the owner's current data type and throws
 * ArgumentException if it fails. The byte size of that many elements must not exceed the
 * subclass's area limit. The end address from the current StartAddress must not exceed the maximum
 * address.
 */
using System;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.Validation {
	public abstract class MonNumberOfElementsValidator : MonPropertyValidator<IMonCommonByteBlockDataAddress, uint> {
		protected override void ValidateTypedValueCore(IMonCommonByteBlockDataAddress owner, uint newValue) {
			var maxSizeInBytes = GetMaxAreaSize(owner);
			if (MonEncodingUtils.CalculateSizeInBytes(owner.DataType, newValue) > maxSizeInBytes) {
				throw new ArgumentException(Resources.MonModbusDataAddress_IncorrectAreaSize);
			}

			var maxAddress = GetMaxAddress();
			var bytesPerUnit = GetBytesPerUnit();
			// Only an end address above the maximum fails; an end address equal to it is accepted.
			if (MonEncodingUtils.CalculateEndAddress(owner.StartAddress, owner.DataType, newValue, bytesPerUnit) >
			    maxAddress) {
				throw new ArgumentException(Resources.MonModbusDataAddress_IncorrectAreaSize);
			}
		}

		protected abstract uint GetBytesPerUnit();
		protected abstract uint GetMaxAddress();
		protected abstract uint GetMaxAreaSize(IMonCommonByteBlockDataAddress owner);
	}
}
