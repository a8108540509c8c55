using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// The prototype (snapshot of the settings) of a device.
    /// </summary>
    public interface IMonDevicePrototype : IMonCommonDevice, IMonObjectPrototype
    {
    }
}
