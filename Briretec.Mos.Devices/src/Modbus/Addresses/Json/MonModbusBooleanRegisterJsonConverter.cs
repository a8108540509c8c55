/*
 * Writes a Modbus boolean register address as JSON using only the fields the byte-block address
 * converter writes.
 */
using Briretec.Mos.Core.Json;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.Modbus.Addresses.Json
{
    public class MonModbusBooleanRegisterJsonConverter : MonByteBlockDataAddressJsonConverter
    {
        protected override void WriteJsonCore(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Adds no fields of its own.
            base.WriteJsonCore(writer, value, serializer);
        }
    }
}
