using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.IEC60870.Runtime
{
    /// <summary>
    /// The runtime of an IEC 60870-5 sub-device; it runs in the loop of its channel.
    /// </summary>
    public interface IMonRuntimeIEC60870SubDevice : IMonRuntimeIEC60870Device, IMonRuntimeSubDevice
    {
    }
}
