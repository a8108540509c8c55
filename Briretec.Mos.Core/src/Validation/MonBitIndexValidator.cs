/*
 * Rejects bit indexes above MaxBitIndex for a data-address owner, and names the owner's data type
 * in the error message.
 */
using System;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    public class MonBitIndexValidator : MonPropertyValidator<IMonCommonDataAddress, uint>
    {
        protected override void ValidateTypedValueCore(IMonCommonDataAddress owner, uint newValue)
        {
            // The bound is inclusive: with MaxBitIndex 7, index 7 passes and index 8 throws.
            if (MaxBitIndex < newValue)
            {
                throw new ArgumentException(string.Format(Resources.MonBitIndexValidator_IncorrectBitIndex,
                    owner.DataType.Name));
            }
        }

        public uint MaxBitIndex { get; set; }
    }
}
