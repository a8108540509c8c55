/*
 * Block address prototype that adds a size in units, a single-unit flag and an end address, all
 * kept out of JSON.
 */
using Newtonsoft.Json;

namespace Briretec.Mos.Core.DataAddress
{
    public interface IMonByteBlockDataAddressPrototype : IMonDataAddressPrototype, IMonCommonByteBlockDataAddress
    {
        [JsonIgnore]
        uint SizeInUnits { get; }

        [JsonIgnore]
        bool IsOneUnit { get; }

        [JsonIgnore]
        uint EndAddress { get; }
    }
}
