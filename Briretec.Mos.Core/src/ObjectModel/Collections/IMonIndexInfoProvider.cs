using Newtonsoft.Json;
using Briretec.Mos.Core.Metadata;

namespace Briretec.Mos.Core.ObjectModel.Collections
{
    /// <summary>
    /// Provides a storage for storing indices
    /// </summary>
    public interface IMonIndexInfoProvider
    {
        /// <summary>
        /// Gets a storage for storing indices
        /// </summary>
        [JsonIgnore]
        [MonIgnoreMetadata]
        IMonIndexInfo Index { get; }
    }
}
