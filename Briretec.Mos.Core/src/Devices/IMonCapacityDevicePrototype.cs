using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// The prototype of a device that limits the number of items per request.
    /// </summary>
    public interface IMonCapacityDevicePrototype : IMonDevicePrototype, IMonCommonCapacityDevice
    {
    }
}
