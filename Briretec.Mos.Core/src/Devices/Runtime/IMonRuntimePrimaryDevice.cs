namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// The runtime of a primary device (a channel): it runs the device loop and drives its linked
    /// sub-devices.
    /// </summary>
    public interface IMonRuntimePrimaryDevice : IMonRuntimeDeviceBase
    {
    }
}
