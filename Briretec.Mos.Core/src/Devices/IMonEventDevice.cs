namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// A device that sends data unprompted.
    /// </summary>
    public interface IMonEventDevice : IMonDeviceBase, IMonCommonEventDevice
    {
    }
}
