namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    /// <summary>
    /// The prototype of an IEC 60870-5 value address.
    /// </summary>
    public interface IMonValueDataAddressPrototype : IMonMonitorDataAddressPrototype, IMonCommonValueDataAddress
    {
    }
}
