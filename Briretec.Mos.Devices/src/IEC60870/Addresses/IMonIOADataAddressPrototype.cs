using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Devices.IEC60870.Addresses
{
    /// <summary>
    /// The prototype of an IEC 60870-5 address.
    /// </summary>
    public interface IMonIOADataAddressPrototype : IMonDataAddressPrototype, IMonCommonIOADataAddress
    {
    }
}
