/*
 * Expression settings layered on a script's code.
 */
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Scripts
{
    public interface IMonCommonExpression : IMonCommonScript
    {
        string Comment { get; set; }
        /// <summary>
        /// Newtonsoft.Json writes and reads these short keys, so renaming one stops existing JSON
        /// from filling the property.
        /// </summary>
        [JsonProperty("exqusz")]
        int ExecutionQueueSize { get; set; }
        [JsonProperty("maxextm")]
        int MaxExecutionTime { get; set; }
        [JsonProperty("disold")]
        bool DiscardOldest { get; set; }
    }
}
