using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Devices.S7
{
    /// <summary>
    /// A Siemens S7 channel: the connection to one PLC.
    /// </summary>
    public interface IMonS7PrimaryDevice : IMonPrimaryDevice, IMonCommonS7Device
    {
    }
}
