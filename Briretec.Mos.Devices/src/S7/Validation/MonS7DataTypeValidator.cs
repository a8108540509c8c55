/*
 * Data type validator for S7 addresses that rejects types the S7 code does not accept and gives
 * the shared base checks the S7 limits.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Devices.Validation;
using System;

namespace Briretec.Mos.Devices.S7.Validation {
    public class MonS7DataTypeValidator : MonDataTypeValidator {
        protected override void SpecificValidation(IMonCommonByteBlockDataAddress owner, MonDataType newValue) {
            if (newValue == MonDataType.BooleanArray) {
                throw new ArgumentException(Resources.Error_MonTag_SpecifiedDataTypeIsNotSupported);
            }
            // Double, long and qword types are rejected by class, so every instance of those
            // classes fails.
            if (newValue is MonDoubleDataType || newValue is MonLongDataType || newValue is MonQwordDataType) {
                throw new ArgumentException(Resources.Error_MonTag_SpecifiedDataTypeIsNotSupported);
            }
        }

        protected override uint GetBytesPerUnit() {
            return 1;
        }

        /// <summary>
        /// The highest address is 0xffff, that is 65535; the area limit below is 200 whatever owner
        /// is passed.
        /// </summary>
        protected override uint GetMaxAddress() {
            return 0xffff;
        }

        protected override uint GetMaxAreaSize(IMonCommonByteBlockDataAddress owner) {
            return 200;
        }
    }
}
