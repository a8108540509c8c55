using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// A device that limits the number of items read or written in one request.
    /// </summary>
    public interface IMonCapacityDevice : IMonDeviceBase, IMonCommonCapacityDevice
    {
    }
}
