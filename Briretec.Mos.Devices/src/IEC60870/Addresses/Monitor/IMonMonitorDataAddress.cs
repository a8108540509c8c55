namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    /// <summary>
    /// An IEC 60870-5 monitor address: one part (value, quality, timestamp...) of an information object.
    /// </summary>
    public interface IMonMonitorDataAddress : IMonIOADataAddress, IMonCommonMonitorDataAddress
    {
    }
}
