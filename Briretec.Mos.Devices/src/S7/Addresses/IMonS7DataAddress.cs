using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Devices.S7.Addresses
{
    /// <summary>
    /// A place in one of the S7 memory areas (data block, inputs, outputs, merkers), shared by an
    /// address and its prototype.
    /// </summary>
    public interface IMonS7DataAddress : IMonCommonByteBlockDataAddress, IMonCommonBitIndexerDataAddress
    {
    }
}
