using System.Collections.Generic;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Provides validation state of an object
    /// </summary>
    public interface IMonValidationMetaProvider
    {
        /// <summary>
        /// Gets or sets whether a validation is in progress
        /// </summary>
        [JsonIgnore]
        bool ValidationInProgress { get; set; }

        /// <summary>
        /// The validation mode
        /// </summary>
        [JsonIgnore]
        MonValidationMode ValidationMode { get; }

        /// <summary>
        /// The deferred validators
        /// </summary>
        [JsonIgnore]
        IList<MonDeferValidationTuple> DeferValidators { get; }
    }
}
