using Briretec.Mos.Core.Devices.SubDevice;

namespace Briretec.Mos.Devices.IEC60870
{
    /// <summary>
    /// An IEC 60870-5 station behind a channel (another common address on the same link).
    /// </summary>
    public interface IMonIEC60870SubDevice : IMonIEC60870Device, IMonSubDevice, IMonCommonIEC60870SubDevice
    {
    }
}
