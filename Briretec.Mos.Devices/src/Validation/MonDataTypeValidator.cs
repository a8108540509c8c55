/*
 * Checks a proposed data type for a byte-block address and throws ArgumentException if it is
 * rejected. A null type fails first. Next come the subclass checks. Then the byte size of
 * NumberOfElements elements of the new type must fit the area limit, and the end address from the
 * current StartAddress must not pass the maximum address.
 */
using System;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.Validation {
	public abstract class MonDataTypeValidator : MonPropertyValidator<IMonCommonByteBlockDataAddress, MonDataType> {
		protected override void ValidateTypedValueCore(IMonCommonByteBlockDataAddress owner, MonDataType newValue) {
			if (newValue == null) {
				throw new ArgumentException(Resources.DataTypeCantBeNull);
			}

			// Subclass checks run after the null test, so they always receive a type; any
			// exception they throw ends validation.
			SpecificValidation(owner, newValue);
			var maxSizeInBytes = GetMaxAreaSize(owner);
			if (MonEncodingUtils.CalculateSizeInBytes(newValue, owner.NumberOfElements) > maxSizeInBytes) {
				throw new ArgumentException(Resources.MonModbusDataAddress_IncorrectAreaSize);
			}

			var maxAddress = GetMaxAddress();
			var bytesPerUnit = GetBytesPerUnit();
			// The test is strict, so an end address equal to GetMaxAddress() passes.
			if (MonEncodingUtils.CalculateEndAddress(owner.StartAddress, newValue, owner.NumberOfElements, bytesPerUnit) >
			    maxAddress) {
				throw new ArgumentException(Resources.MonModbusDataAddress_IncorrectAreaSize);
			}
		}

		protected abstract void SpecificValidation(IMonCommonByteBlockDataAddress owner, MonDataType newValue);
		protected abstract uint GetBytesPerUnit();
		protected abstract uint GetMaxAddress();
		protected abstract uint GetMaxAreaSize(IMonCommonByteBlockDataAddress owner);
	}
}
