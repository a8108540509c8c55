using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// Settings of a connector channel that reaches its server over TCP: host, port, credentials and
    /// SSL.
    /// </summary>
    public interface IMonCommonTcpConnectorChannel : IMonCommonAbstractConnectorChannel, IMonCommonEndpointDevice, IMonCommonSecureDevice, IMonCommonSslDriver
    {
    }
}
