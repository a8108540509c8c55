using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A data connector channel that connects to a host and port.
    /// </summary>
    public interface IMonTcpConnectorChannel : IMonAbstractConnectorChannel, IMonEndpointDevice, IMonCommonTcpConnectorChannel
    {
    }
}
