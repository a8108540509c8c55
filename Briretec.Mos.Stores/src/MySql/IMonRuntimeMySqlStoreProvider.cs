using Briretec.Mos.Core.Stores.Runtime;

namespace Briretec.Mos.Stores.MySql
{
    /// <summary>
    /// The runtime of a MySQL store provider, made by the runtime factory.
    /// </summary>
    public interface IMonRuntimeMySqlStoreProvider : IMonRuntimeStoreProvider
    {
    }
}
