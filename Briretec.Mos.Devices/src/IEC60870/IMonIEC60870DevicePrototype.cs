using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Devices.IEC60870
{
    /// <summary>
    /// The prototype of an IEC 60870-5 device.
    /// </summary>
    public interface IMonIEC60870DevicePrototype : IMonEventDevicePrototype, IMonCommonIEC60870Device
    {
    }
}
