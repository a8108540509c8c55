/*
 * Block address part holding a start address and an element count, which are serialized under the
 * short JSON keys SA and NoE.
 */
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.DataAddress
{
    public interface IMonCommonByteBlockDataAddress : IMonCommonDataAddress
    {
        [JsonProperty("SA")]
        uint StartAddress { get; set; }

        [JsonProperty("NoE")]
        uint NumberOfElements { get; set; }
    }
}
