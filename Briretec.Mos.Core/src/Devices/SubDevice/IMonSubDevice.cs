namespace Briretec.Mos.Core.Devices.SubDevice
{
    /// <summary>
    /// A device that lives under another device and reaches the peer through its channel.
    /// </summary>
    public interface IMonSubDevice : IMonDeviceBase, IMonCommonSubDevice
    {
    }
}
