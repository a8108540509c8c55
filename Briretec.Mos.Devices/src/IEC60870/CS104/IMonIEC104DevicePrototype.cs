namespace Briretec.Mos.Devices.IEC60870.CS104
{
    /// <summary>
    /// The prototype of an IEC 60870-5-104 device.
    /// </summary>
    public interface IMonIEC104DevicePrototype : IMonIEC60870DevicePrototype, IMonCommonIEC104Device
    {
        /// <summary>
        /// The originator address the commands of the device carry: the one set on the channel.
        /// </summary>
        int OriginatorAddress { get; }
    }
}
