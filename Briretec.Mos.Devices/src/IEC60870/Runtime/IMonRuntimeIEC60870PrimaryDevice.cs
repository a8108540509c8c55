using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.IEC60870.Runtime
{
    /// <summary>
    /// The runtime of an IEC 60870-5 channel.
    /// </summary>
    public interface IMonRuntimeIEC60870PrimaryDevice : IMonRuntimeIEC60870Device, IMonRuntimePrimaryDevice
    {
    }
}
