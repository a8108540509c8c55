/*
 * Writes a byte-block data address to JSON: its start address goes under SA and its element count
 * under NoE, followed by the base data-address fields.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Core.Json
{
    public class MonByteBlockDataAddressJsonConverter : MonDataAddressJsonConverter
    {

        protected override void WriteJsonCore(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var actual = ((IMonByteBlockDataAddress)value);

            writer.WritePropertyName("SA"); writer.WriteValue(actual.StartAddress);
            writer.WritePropertyName("NoE"); writer.WriteValue(actual.NumberOfElements);

            // Runs after SA and NoE are written, so in the finished object those two come before
            // DT, Gen, Stamp and ID.
            base.WriteJsonCore(writer, value, serializer);
        }
    }
}
