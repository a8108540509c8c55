using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A tracked object with a text identifier
    /// </summary>
    public interface IMonTextIdObject : IMonUniqueObject<MonTextId>, IMonTrackingObject
    {
        /// <summary>
        /// The identifier as an alphanumeric expression
        /// </summary>
        [JsonIgnore]
        MonAlphanumericExpression AlphanumericId { get; }
    }
}
