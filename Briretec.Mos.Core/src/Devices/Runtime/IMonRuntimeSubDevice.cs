using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// The runtime of a sub-device. It runs inside the loop of its channel, which adds it to its
    /// linked devices once it is ready to use.
    /// </summary>
    public interface IMonRuntimeSubDevice : IMonRuntimeDeviceBase, IMonRuntimeReadyBusyObject
    {
    }
}
