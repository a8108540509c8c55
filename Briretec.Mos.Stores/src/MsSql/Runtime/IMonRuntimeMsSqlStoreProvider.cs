using Briretec.Mos.Core.Stores.Runtime;

namespace Briretec.Mos.Stores.MsSql.Runtime
{
    /// <summary>
    /// The runtime of an MS SQL Server store provider, made by the runtime factory.
    /// </summary>
    public interface IMonRuntimeMsSqlStoreProvider : IMonRuntimeStoreProvider
    {
    }
}
