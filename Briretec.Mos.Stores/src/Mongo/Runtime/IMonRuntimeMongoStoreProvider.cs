using Briretec.Mos.Core.Stores.Runtime;

namespace Briretec.Mos.Stores.Mongo.Runtime
{
    /// <summary>
    /// The runtime of a MongoDB store provider, made by the runtime factory.
    /// </summary>
    public interface IMonRuntimeMongoStoreProvider : IMonRuntimeStoreProvider
    {
    }
}
