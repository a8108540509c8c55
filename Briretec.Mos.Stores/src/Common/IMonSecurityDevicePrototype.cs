using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// The prototype of a legacy security device.
    /// </summary>
    public interface IMonSecurityDevicePrototype : IMonCapacityDevicePrototype, IMonCommonSecurityDevice
    {
    }
}
