using Xunit;

namespace Briretec.Mos.Tests.Stores.Runtime
{
    /// <summary>
    /// The store tests run one after another: each starts a server runtime, and one runtime runs at
    /// a time.
    /// </summary>
    [CollectionDefinition(Name)]
    public sealed class MonStoreServers
    {
        public const string Name = "Store servers";
    }
}
