using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Method
{
    /// <summary>
    /// An input or output argument of method
    /// </summary>
    public interface IMonCommonMethodArgument
    {
        /// <summary>
        /// A description of argument
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// A data type of method argument
        /// </summary>
        [JsonProperty("dt")]
        [JsonConverter(typeof(MonDataTypeJsonConverter))]
        DataTypes.MonDataType DataType { get; set; } 
    }
}
