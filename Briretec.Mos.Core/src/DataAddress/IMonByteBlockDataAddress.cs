namespace Briretec.Mos.Core.DataAddress
{
    /// <summary>
    /// A data address that covers a block of elements from a start address.
    /// </summary>
    public interface IMonByteBlockDataAddress : IMonDataAddress<IMonDataAddressBase>, IMonCommonByteBlockDataAddress
    {
    }
}
