using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// An obtainer of a connector channel.
    /// </summary>
    public interface IMonConnectorChannelObtainer<TAddress> : IMonAddressObtainer<TAddress>
        where TAddress : IMonDataAddressPrototype
    {
    }
}
