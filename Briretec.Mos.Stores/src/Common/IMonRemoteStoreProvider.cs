using Briretec.Mos.Core.Stores;

namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// A store provider reached over the network: its credentials, SSL options and request timeout.
    /// </summary>
    public interface IMonRemoteStoreProvider : IMonStoreProvider, IMonCommonRemoteStoreProvider
    {
    }
}
