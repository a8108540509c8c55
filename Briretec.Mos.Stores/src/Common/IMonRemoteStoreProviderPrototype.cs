using Briretec.Mos.Core.Stores;

namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// The prototype of a remote store provider.
    /// </summary>
    public interface IMonRemoteStoreProviderPrototype : IMonStoreProviderPrototype, IMonCommonRemoteStoreProvider
    {
    }
}
