namespace Briretec.Mos.Devices.IEC60870.CS104
{
    /// <summary>
    /// The prototype of an IEC 60870-5-104 sub-device.
    /// </summary>
    public interface IMonIEC104SubDevicePrototype : IMonIEC104DevicePrototype, IMonIEC60870SubDevicePrototype, IMonCommonIEC104SubDevice
    {
    }
}
