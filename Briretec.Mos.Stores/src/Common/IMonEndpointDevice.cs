namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// An SSL device that connects to a host and port.
    /// </summary>
    public interface IMonEndpointDevice : IMonSslDevice, IMonCommonEndpointDevice
    {
    }
}
