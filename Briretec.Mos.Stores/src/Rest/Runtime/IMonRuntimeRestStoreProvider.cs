using Briretec.Mos.Core.Stores.Runtime;

namespace Briretec.Mos.Stores.Rest.Runtime
{
    /// <summary>
    /// The runtime of a REST store provider, made by the runtime factory.
    /// </summary>
    public interface IMonRuntimeRestStoreProvider : IMonRuntimeStoreProvider
    {
    }
}
