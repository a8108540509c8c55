/*
 * Part of a polling block that groups byte-block addresses with their tags. The block spans from
 * the lowest StartAddress to the highest EndAddress among its keys, and both are 0 when it has
 * none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Core.DataAddress
{
    public partial class MonPollingBlock
    {
        public uint StartAddress
        {
            get
            {
                if (ObjectPairs != null && ObjectPairs.Any())
                {
                    return ObjectPairs.Keys.Min(x => x.Item2.StartAddress);
                }

                return 0;
            }
        }

        public uint EndAddress
        {
            get
            {
                if (ObjectPairs != null && ObjectPairs.Any())
                {
                    return ObjectPairs.Keys.Max(x => x.Item2.EndAddress);
                }

                return 0;
            }
        }

        public bool HasError { get; internal set; }

        public Dictionary<Tuple<int, IMonByteBlockDataAddressPrototype>, List<IMonSomeTag>> ObjectPairs { get; set; }

        public ushort GetBlockElementsCount()
        {
            // Counts both ends: a start of 10 and an end of 14 give 5.
            return (ushort)(EndAddress - StartAddress + 1);
        }

        /// <summary>
        /// Copies NumberOfElements times the single size of the data type in bytes from the block
        /// data, starting at the element's relative index. For example, 3 elements of 2 bytes at
        /// index 4 take bytes 4 to 9.
        /// </summary>
        internal byte[] GetBytesForElement(IEnumerable<byte> bytes, Tuple<int, IMonByteBlockDataAddressPrototype> element)
        {
            var index = GetRelativeByteIndex(element);
            var item = element.Item2;

            int dataSize = (int)item.NumberOfElements * item.DataType.GetSingleSize();

            byte[] dataArray = new byte[dataSize];
            bytes.ToList().CopyTo(index, dataArray, 0, dataSize);

            return dataArray;
        }
    }
}
