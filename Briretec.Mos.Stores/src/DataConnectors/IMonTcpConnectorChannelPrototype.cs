using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a TCP connector channel.
    /// </summary>
    public interface IMonTcpConnectorChannelPrototype : IMonAbstractConnectorChannelPrototype, IMonEndpointDevicePrototype, IMonCommonTcpConnectorChannel
    {
    }
}
