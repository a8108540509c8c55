namespace Briretec.Mos.Devices.IEC60870.Addresses.Control
{
    /// <summary>
    /// The prototype of an IEC 60870-5 command address.
    /// </summary>
    public interface IMonControlDataAddressPrototype : IMonIOADataAddressPrototype, IMonCommonControlDataAddress
    {
    }
}
