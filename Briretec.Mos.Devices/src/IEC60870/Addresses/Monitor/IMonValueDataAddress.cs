namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
    /// <summary>
    /// An IEC 60870-5 monitor address of the value of an information object.
    /// </summary>
    public interface IMonValueDataAddress : IMonMonitorDataAddress, IMonCommonValueDataAddress
    {
    }
}
