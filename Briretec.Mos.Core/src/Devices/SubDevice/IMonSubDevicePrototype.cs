namespace Briretec.Mos.Core.Devices.SubDevice
{
    /// <summary>
    /// The prototype of a sub-device; its Priority orders it among the linked devices of the
    /// channel.
    /// </summary>
    public interface IMonSubDevicePrototype : IMonDevicePrototype, IMonCommonSubDevice
    {
    }
}
