namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// A runtime device typed by its prototype. The prototype type is covariant, so a device can be
    /// handed to services that expect a more general prototype.
    /// </summary>
    public interface IMonRuntimeDevice<out TDevice> : IMonRuntimeDeviceBase
        where TDevice : IMonDevicePrototype
    {
    }
}
