using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.Rest
{
    /// <summary>
    /// A store provider that sends the samples to an HTTP endpoint.
    /// </summary>
    public interface IMonRestStoreProvider : IMonRemoteStoreProvider, IMonCommonRestStoreProvider, IMonScript
    {
    }
}
