namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    /// <summary>
    /// The prototype of an IEC 60870-5 monitor address.
    /// </summary>
    public interface IMonMonitorDataAddressPrototype : IMonIOADataAddressPrototype, IMonCommonMonitorDataAddress
    {
    }
}
