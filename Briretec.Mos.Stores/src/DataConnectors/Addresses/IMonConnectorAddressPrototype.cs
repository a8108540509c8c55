using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a connector address.
    /// </summary>
    public interface IMonConnectorAddressPrototype : IMonDataAddressPrototype, IMonCommonConnectorAddress
    {
    }
}
