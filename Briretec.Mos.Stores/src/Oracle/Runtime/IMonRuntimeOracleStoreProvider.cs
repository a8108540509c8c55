using Briretec.Mos.Core.Stores.Runtime;

namespace Briretec.Mos.Stores.Oracle.Runtime
{
    /// <summary>
    /// The runtime of an Oracle store provider, made by the runtime factory.
    /// </summary>
    public interface IMonRuntimeOracleStoreProvider : IMonRuntimeStoreProvider
    {
    }
}
