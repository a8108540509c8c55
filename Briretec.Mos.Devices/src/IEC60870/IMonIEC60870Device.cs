using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Devices.IEC60870
{
    /// <summary>
    /// An IEC 60870-5 device (a channel or a sub-device) with its interrogation and time sync settings.
    /// </summary>
    public interface IMonIEC60870Device : IMonEventDevice, IMonCommonIEC60870Device
    {
    }
}
