using Briretec.Mos.Core.Stores.Runtime;

namespace Briretec.Mos.Stores.Pgsql.Runtime
{
    /// <summary>
    /// The runtime of a PostgreSQL store provider, made by the runtime factory.
    /// </summary>
    public interface IMonRuntimePgsqlStoreProvider : IMonRuntimeStoreProvider
    {
    }
}
