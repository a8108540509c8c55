namespace Briretec.Mos.Devices.IEC60870.Runtime
{
    /// <summary>
    /// The runtime of an IEC 60870-5-104 channel.
    /// </summary>
    public interface IMonRuntimeIEC104PrimaryDevice : IMonRuntimeIEC60870PrimaryDevice
    {
    }
}
