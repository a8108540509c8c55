namespace Briretec.Mos.Devices.IEC60870.CS104
{
    /// <summary>
    /// The prototype of an IEC 60870-5-104 channel.
    /// </summary>
    public interface IMonIEC104PrimaryDevicePrototype : IMonIEC104DevicePrototype, IMonIEC60870PrimaryDevicePrototype, IMonCommonIEC104PrimaryDevice
    {
    }
}
