/*
 * S7 data block address: a byte-block and bit-indexed address with a ushort block number.
 */
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Devices.S7.Addresses
{
    public interface IMonS7DataBlockAddress : IMonS7DataAddress, IMonCommonByteBlockDataAddress, IMonCommonBitIndexerDataAddress
    {
        ushort DbNumber { get; set; }
    }
}
