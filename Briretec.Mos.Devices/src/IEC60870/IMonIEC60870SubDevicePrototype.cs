using Briretec.Mos.Core.Devices.SubDevice;

namespace Briretec.Mos.Devices.IEC60870
{
    /// <summary>
    /// The prototype of an IEC 60870-5 sub-device.
    /// </summary>
    public interface IMonIEC60870SubDevicePrototype : IMonIEC60870DevicePrototype, IMonSubDevicePrototype, IMonCommonIEC60870SubDevice
    {
    }
}
