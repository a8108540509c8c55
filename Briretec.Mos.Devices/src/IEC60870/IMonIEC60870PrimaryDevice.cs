using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Devices.IEC60870
{
    /// <summary>
    /// An IEC 60870-5 channel with its frame field sizes.
    /// </summary>
    public interface IMonIEC60870PrimaryDevice : IMonIEC60870Device, IMonPrimaryDevice, IMonCommonIEC60870PrimaryDevice
    {
    }
}
