using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    /// <summary>
    /// Gives a stable order for byte addresses: scalars before arrays, then by start address.
    /// </summary>
    public class MonByteAddressComparer : IComparer<IMonByteBlockDataAddressPrototype>
    {
        public static readonly MonByteAddressComparer Instance = new MonByteAddressComparer();

        /// <summary>
        /// Primary comparison must be: DataSize.IsArray
        /// Secondary comparison is: Address.Offset
        /// Third comparison is: DataSize.Type
        /// 
        /// If all the above comparison return 0
        /// 
        /// Boolean bit addresses are compared by the bit index, arrays by the number of elements.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(IMonByteBlockDataAddressPrototype x, IMonByteBlockDataAddressPrototype y)
        {
            // Nulls sort first, so a null never ends up between two real addresses.
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            // false sorts before true, so every non-array address comes before every array.
            var bin = x.DataType.IsArray.CompareTo(y.DataType.IsArray);
            if (bin != 0)
            {
                return bin;
            }

            var offsetDiff = x.StartAddress.CompareTo(y.StartAddress);
            if (offsetDiff != 0)
            {
                return offsetDiff;
            }

            var typeDiff = x.DataType.CompareTo(y.DataType);
            if (typeDiff != 0)
            {
                return typeDiff;
            }
            
            // Two Boolean addresses with the same start and type are told apart by bit index only
            // when both expose one. Otherwise they compare as equal.
            if (x.DataType == MonDataType.Boolean &&
                x is IMonCommonBitIndexerDataAddress xBit && y is IMonCommonBitIndexerDataAddress yBit)
            {
                return xBit.BitIndex.CompareTo(yBit.BitIndex);
            }
            
            if (x.DataType.IsArray)
            {
                // Arrays with the same start and type are ordered by element count.
                return x.NumberOfElements.CompareTo(y.NumberOfElements);
            }

            // Zero means equal. A comparer-backed dictionary treats such addresses as one key.
            return 0;
        }
    }
}
