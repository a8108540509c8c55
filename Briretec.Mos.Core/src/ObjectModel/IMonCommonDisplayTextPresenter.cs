using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Provides a display text of an object
    /// </summary>
    public interface IMonCommonDisplayTextPresenter
    {
        /// <summary>
        /// The display text
        /// </summary>
        [JsonIgnore]
        string DisplayText { get; }
    }
}
