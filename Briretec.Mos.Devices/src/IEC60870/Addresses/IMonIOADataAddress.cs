using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Devices.IEC60870.Addresses
{
    /// <summary>
    /// An IEC 60870-5 address: an information object address (IOA) of the station.
    /// </summary>
    public interface IMonIOADataAddress : IMonDataAddress<IMonDataAddressBase>, IMonCommonIOADataAddress
    {
    }
}
