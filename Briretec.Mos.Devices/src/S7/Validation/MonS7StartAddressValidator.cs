/*
 * Gives the shared start address checks the S7 limits, none of which depend on the owner passed
 * in: one byte per unit, a highest end address of 0xffff (65535) and an area size of 200.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Devices.Validation;

namespace Briretec.Mos.Devices.S7.Validation {
    public class MonS7StartAddressValidator : MonStartAddressValidator {
        protected override uint GetBytesPerUnit(IMonCommonByteBlockDataAddress owner) {
            return 1;
        }

        protected override uint GetMaxEndAddress(IMonCommonByteBlockDataAddress owner) {
            return 0xffff;
        }

        protected override uint GetMaxAreaSize(IMonCommonByteBlockDataAddress owner) {
            return 200;
        }
    }
}
