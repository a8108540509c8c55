using Briretec.Mos.Core.Stores.Runtime;

namespace Briretec.Mos.Stores.Runtime.Rest.Controllers
{
    /// <summary>
    /// The key of a series of a REST store: the store keeps no metadata, so the key only marks the
    /// series as prepared.
    /// </summary>
    public sealed class MonRestStoreControllerKey : MonTSSControllerKey
    {
    }
}
