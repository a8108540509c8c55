using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The data address of a tag on a data connector.
    /// </summary>
    public interface IMonConnectorAddress : IMonDataAddressBase, IMonCommonConnectorAddress
    {
    }
}
