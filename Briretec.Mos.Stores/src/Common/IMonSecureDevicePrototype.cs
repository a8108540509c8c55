using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// The prototype of a secure device.
    /// </summary>
    public interface IMonSecureDevicePrototype : IMonCapacityDevicePrototype, IMonCommonSecureDevice
    {
    }
}
