using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// An obtainer of a requester (a data set or a request under a connector channel).
    /// </summary>
    public interface IMonRequesterObtainer<TAddress> : IMonAddressObtainer<TAddress>
        where TAddress : IMonDataAddressPrototype
    {
    }
}
