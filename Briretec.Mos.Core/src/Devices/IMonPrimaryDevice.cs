namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// A device that owns the connection to the peer (a channel); it lives directly in a device
    /// group.
    /// </summary>
    public interface IMonPrimaryDevice : IMonDeviceBase, IMonCommonPrimaryDevice
    {
    }
}
