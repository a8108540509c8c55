using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Devices.IEC60870
{
    /// <summary>
    /// The prototype of an IEC 60870-5 channel.
    /// </summary>
    public interface IMonIEC60870PrimaryDevicePrototype : IMonIEC60870DevicePrototype, IMonPrimaryDevicePrototype, IMonCommonIEC60870PrimaryDevice
    {
    }
}
