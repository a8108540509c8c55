using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.IEC60870.Runtime
{
    /// <summary>
    /// The runtime of an IEC 60870-5 device.
    /// </summary>
    public interface IMonRuntimeIEC60870Device : IMonRuntimeDeviceBase
    {
    }
}
