namespace Briretec.Mos.Devices.IEC60870.Addresses.Control
{
    /// <summary>
    /// An IEC 60870-5 command address (control direction).
    /// </summary>
    public interface IMonControlDataAddress : IMonIOADataAddress, IMonCommonControlDataAddress
    {
    }
}
