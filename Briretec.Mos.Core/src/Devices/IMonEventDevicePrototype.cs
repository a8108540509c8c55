namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// The prototype of a device that sends data unprompted.
    /// </summary>
    public interface IMonEventDevicePrototype : IMonDevicePrototype, IMonCommonEventDevice
    {
    }
}
