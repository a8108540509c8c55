namespace Briretec.Mos.Devices.IEC60870.CS104
{
    /// <summary>
    /// An IEC 60870-5-104 station behind a channel.
    /// </summary>
    public interface IMonIEC104SubDevice : IMonIEC104Device, IMonIEC60870SubDevice, IMonCommonIEC104SubDevice
    {
    }
}
