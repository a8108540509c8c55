using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Stores
{
    /// <summary>
    /// The prototype of a store provider: its buffering, pacing and backlog settings.
    /// </summary>
    public interface IMonStoreProviderPrototype : IMonObjectPrototype, IMonCommonStoreProvider
    {
    }
}
