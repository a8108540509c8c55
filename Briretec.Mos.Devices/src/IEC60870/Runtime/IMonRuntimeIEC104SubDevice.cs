namespace Briretec.Mos.Devices.IEC60870.Runtime
{
    /// <summary>
    /// The runtime of an IEC 60870-5-104 sub-device.
    /// </summary>
    public interface IMonRuntimeIEC104SubDevice : IMonRuntimeIEC60870SubDevice
    {
    }
}
