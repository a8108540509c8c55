/*
 * Gives the shared element count checks the S7 limits: one byte per unit, at most 200 per area for
 * any owner, and addresses up to 0xffff, that is 65535.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Devices.Validation;

namespace Briretec.Mos.Devices.S7.Validation {
    public class MonS7NumberOfElementsValidator : MonNumberOfElementsValidator {
        protected override uint GetBytesPerUnit() {
            return 1;
        }

        protected override uint GetMaxAreaSize(IMonCommonByteBlockDataAddress owner) {
            return 200;
        }

        protected override uint GetMaxAddress() {
            return 0xffff;
        }
    }
}
