using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A data connector channel: the primary device whose requesters read and write a data source.
    /// </summary>
    public interface IMonAbstractConnectorChannel : IMonPrimaryDevice, IMonCommonAbstractConnectorChannel
    {
    }
}
