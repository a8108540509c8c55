using Briretec.Mos.Core.Devices.SubDevice;

namespace Briretec.Mos.Devices.IEC60870
{
    /// <summary>
    /// Settings shared by an IEC 60870-5 sub-device and its prototype.
    /// </summary>
    public interface IMonCommonIEC60870SubDevice : IMonCommonIEC60870Device, IMonCommonSubDevice
    {
    }
}
