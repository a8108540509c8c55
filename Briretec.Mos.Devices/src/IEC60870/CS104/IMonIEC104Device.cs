namespace Briretec.Mos.Devices.IEC60870.CS104
{
    /// <summary>
    /// An IEC 60870-5-104 device (a channel or a sub-device).
    /// </summary>
    public interface IMonIEC104Device : IMonIEC60870Device, IMonCommonIEC104Device
    {
    }
}
