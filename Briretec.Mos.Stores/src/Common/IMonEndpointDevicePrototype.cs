namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// The prototype of an endpoint device.
    /// </summary>
    public interface IMonEndpointDevicePrototype : IMonSslDevicePrototype, IMonCommonEndpointDevice
    {
    }
}
