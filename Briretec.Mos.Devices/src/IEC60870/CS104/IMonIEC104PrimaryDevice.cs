namespace Briretec.Mos.Devices.IEC60870.CS104
{
    /// <summary>
    /// An IEC 60870-5-104 channel: the TCP link to the controlled station.
    /// </summary>
    public interface IMonIEC104PrimaryDevice : IMonIEC104Device, IMonIEC60870PrimaryDevice, IMonCommonIEC104PrimaryDevice
    {
    }
}
